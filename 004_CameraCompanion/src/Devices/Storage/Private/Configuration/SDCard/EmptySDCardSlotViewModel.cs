using Axis.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// The free place on an SD card; a camera dropped here moves to this card.
    /// </summary>
    internal class EmptySDCardSlotViewModel : ViewModelBase, ISDCardSlot
    {
        private readonly ICameraToDiskAssociationsManager associationsManager;

        public EmptySDCardSlotViewModel(string diskId, ICameraToDiskAssociationsManager associationsManager)
        {
            this.associationsManager = associationsManager;
            DiskId = diskId;
        }

        public string DiskId { get; }

        public void AssociateCamera(CameraId cameraId)
        {
            associationsManager.Associate(cameraId, DiskId);
        }
    }
}
