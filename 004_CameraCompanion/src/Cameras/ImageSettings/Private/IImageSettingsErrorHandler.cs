/*
 * Reports that an image settings error occurred, without details.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsErrorHandler
    {
        void NotifyError();
    }
}
