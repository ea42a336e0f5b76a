/*
 * Contract for a storage view model that manages SD cards: it exposes one view model per card,
 * display and validity flags, and reports the configurations and disks in use.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    internal interface ISDCardStorageControlViewModel : IViewModelBase, IStorageControlViewModel
    {
        bool ShouldDisplayInfoMessage { get; }
        IReadOnlyList<ISDCardControlViewModel> SDCardControlViewModels { get; }
        bool IsConfigurationOk { get; }
        bool IsSDCardEncryptionAllowed { get; }
        /// <summary>
        /// Groups cameras by storage configuration, so one configuration key can list several
        /// camera IDs.
        /// </summary>
        IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> GetSDCardStorageConfigurations();
        IReadOnlyList<Disk> GetDisksInUse();
    }
}
