/*
 * Lists the states an add-camera item can be in, from working and canceling to final outcomes; Ok
 * is the default value.
 */
namespace CameraCompanion.Cameras.AddCameras.Items
{
    public enum CameraItemStatus
    {
        Ok,
        Working,
        Error,
        SnapshotNotLoaded,
        InvalidCredentials,
        AlreadyAvailable,
        Canceling,
        Canceled,
        NotSupported,
        InvalidFirmware
    }
}
