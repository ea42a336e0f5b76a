using System.Collections.Generic;
using System.Windows.Input;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// Inputs of one SD card control: the card, the cameras of the device and those on the card.
    /// </summary>
    internal class SDCardViewModelParameters
    {
        public SDCardViewModelParameters(
            ICommand troubleshootingCommand,
            StorageConfiguration storageConfiguration,
            IReadOnlyList<Camera> deviceCameras,
            IEnumerable<Camera> associatedCameras,
            string diskDisplayName,
            bool isEmptyControl)
        {
            TroubleshootingCommand = troubleshootingCommand;
            StorageConfiguration = storageConfiguration;
            DeviceCameras = deviceCameras;
            AssociatedCameras = associatedCameras;
            DiskDisplayName = diskDisplayName;
            IsEmptyControl = isEmptyControl;
        }

        public ICommand TroubleshootingCommand { get; }
        public StorageConfiguration StorageConfiguration { get; }
        public IReadOnlyList<Camera> DeviceCameras { get; }
        public IEnumerable<Camera> AssociatedCameras { get; }
        public string DiskDisplayName { get; }
        public bool IsEmptyControl { get; }
    }
}
