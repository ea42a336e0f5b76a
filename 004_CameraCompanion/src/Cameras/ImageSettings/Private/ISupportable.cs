/*
 * Marks something that may or may not be supported.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface ISupportable
    {
        bool IsSupported { get; }
    }
}
