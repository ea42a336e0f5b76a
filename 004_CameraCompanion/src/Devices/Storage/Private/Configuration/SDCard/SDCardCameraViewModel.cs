using Axis.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// A camera on an SD card. Dropping another camera on it swaps the two cameras' cards.
    /// </summary>
    internal class SDCardCameraViewModel : ViewModelBase, ISDCardSlot
    {
        private readonly ICameraToDiskAssociationsManager associationsManager;

        public SDCardCameraViewModel(Camera camera, string diskId, ICameraToDiskAssociationsManager associationsManager)
        {
            this.associationsManager = associationsManager;
            CameraId = camera.Id;
            CameraName = camera.Name;
            DiskId = diskId;
        }

        public CameraId CameraId { get; }

        public string CameraName { get; }

        public string DiskId { get; }

        public void AssociateCamera(CameraId cameraId)
        {
            associationsManager.Switch(CameraId, cameraId);
        }
    }
}
