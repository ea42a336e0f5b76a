/*
 * Mediator message that tells subscribers whether the image settings dialog is open;
 * ImageSettingsErrorHandler reads it.
 */
using Common.Mediating;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsDialogState : IMediatorData
    {
        public ImageSettingsDialogState(bool isOpen)
        {
            IsOpen = isOpen;
        }

        public bool IsOpen { get; }
    }
}
