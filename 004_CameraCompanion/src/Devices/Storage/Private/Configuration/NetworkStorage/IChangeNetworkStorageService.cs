using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// The members of ChangeNetworkStorageService that its callers use.
    /// </summary>
    internal interface IChangeNetworkStorageService
    {
        Task<NetworkShareInfo> InstallNvrAndUpdateNvrUsersAsync(SelectableNvr selectedNvr, string serialNumber, CancellationToken ct);

        Task ConfigureNewNetworkShareAsync(Camera camera, StorageConfiguration storageConfiguration, CancellationToken ct);
    }
}
