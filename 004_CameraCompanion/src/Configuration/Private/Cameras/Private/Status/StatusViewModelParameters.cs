using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Status
{
    /// <summary>
    /// What the status view model of one camera is built from: the camera and the storage dialog
    /// command of its storage settings.
    /// </summary>
    internal class StatusViewModelParameters
    {
        public StatusViewModelParameters(CameraId cameraId, IOpenStorageDialogCommand openStorageDialogCommand)
        {
            CameraId = cameraId;
            OpenStorageDialogCommand = openStorageDialogCommand;
        }

        public CameraId CameraId { get; }

        public IOpenStorageDialogCommand OpenStorageDialogCommand { get; }
    }
}
