using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// The interface's views of the cards: camera ids per card and the cards that hold a camera.
    /// </summary>
    internal partial class SDCardStorageControlViewModel
    {
        IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> ISDCardStorageControlViewModel.GetSDCardStorageConfigurations()
        {
            return SDCardControlViewModels.ToDictionary(
                vm => vm.StorageConfiguration,
                vm => cameraToDiskAssociationsManager.GetAssociatedCameraIds(vm.StorageConfiguration.DiskId));
        }

        public IReadOnlyList<Disk> GetDisksInUse()
        {
            return SDCardControlViewModels
                .Where(vm => vm.SDCardSlots.OfType<SDCardCameraViewModel>().Any())
                .Select(vm => vm.StorageConfiguration.Disk)
                .ToList();
        }
    }
}
