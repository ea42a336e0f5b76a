/*
 * Lists the states a camera item can report, from loading its snapshot through errors,
 * cancellation and unsupported devices.
 */
namespace CameraCompanion.Cameras.AddCameras
{
    internal enum CameraItemStatus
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
        InvalidFirmware,
        NoLocalStorage,
    }
}
