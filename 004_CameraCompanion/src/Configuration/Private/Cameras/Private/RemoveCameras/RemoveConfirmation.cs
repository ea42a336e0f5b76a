/*
 * Pairs the user's confirmation of a camera removal with the RemoveCameraOptions it was given, so
 * callers receive both together.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class RemoveConfirmation
    {
        public RemoveConfirmation(bool isRemoveConfirmed, RemoveCameraOptions removeCameraOptions)
        {
            this.IsRemoveConfirmed = isRemoveConfirmed;
            this.RemoveCameraOptions = removeCameraOptions;
        }

        public bool IsRemoveConfirmed { get; private set; }
        public RemoveCameraOptions RemoveCameraOptions { get; private set; }
    }
}
