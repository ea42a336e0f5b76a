using Axis.Vapix.Disks;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Devices.Storage.SDCard;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// The members of SDCardConfirmService that its callers use.
    /// </summary>
    internal interface ISDCardConfirmService
    {
        bool ConfirmConfiguration(IDictionary<StorageConfiguration, IList<Cameras.Camera>> storageConfigurations, int numberOfSdCards, IReadOnlyList<ISDCardControlViewModel> sdCardControlViewModels);
    }
}
