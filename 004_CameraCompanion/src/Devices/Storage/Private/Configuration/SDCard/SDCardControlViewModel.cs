using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// One SD card: a slot per camera associated with it (from the shared associations manager)
    /// and, when the device has several cards, a free slot to drop cameras on.
    /// </summary>
    internal class SDCardControlViewModel : ViewModelBase, ISDCardControlViewModel
    {
        private readonly SDCardViewModelParameters parameters;
        private readonly ICameraToDiskAssociationsManager associationsManager;

        public SDCardControlViewModel(SDCardViewModelParameters parameters, ICameraToDiskAssociationsManager associationsManager)
        {
            this.parameters = parameters;
            this.associationsManager = associationsManager;
            SDCardSlots = new ObservableCollection<ISDCardSlot>();
            UpdateSlots();
            associationsManager.AssociationsChanged += HandleAssociationsChanged;
        }

        public StorageConfiguration StorageConfiguration => parameters.StorageConfiguration;

        public string DiskDisplayName => parameters.DiskDisplayName;

        public ObservableCollection<ISDCardSlot> SDCardSlots { get; }

        public bool HasMoreThanTwoCameras => SDCardSlots.OfType<SDCardCameraViewModel>().Count() > 2;

        public bool CanBeEncrypted => StorageConfiguration.Disk != null && DiskEncryptionExtensions.IsEncryptable(StorageConfiguration.Disk);

        public ICommand TroubleshootingCommand => parameters.TroubleshootingCommand;

        public override void OnUnloaded()
        {
            associationsManager.AssociationsChanged -= HandleAssociationsChanged;
        }

        private void HandleAssociationsChanged(object sender, EventArgs e)
        {
            UpdateSlots();
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Cameras of other devices never show; with a single card (the "empty control") there is
        /// nowhere else to move a camera, so no free slot is offered.
        /// </summary>
        private void UpdateSlots()
        {
            var diskId = StorageConfiguration.DiskId;
            var cameraIds = associationsManager.GetAssociatedCameraIds(diskId);
            SDCardSlots.Clear();
            foreach (var camera in parameters.DeviceCameras.Where(c => cameraIds.Contains(c.Id)))
            {
                SDCardSlots.Add(new SDCardCameraViewModel(camera, diskId, associationsManager));
            }

            if (!parameters.IsEmptyControl)
            {
                SDCardSlots.Add(new EmptySDCardSlotViewModel(diskId, associationsManager));
            }
        }
    }
}
