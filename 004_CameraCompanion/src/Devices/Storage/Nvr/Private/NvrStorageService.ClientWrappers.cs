using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using Common.Extensions;
using ClientWrappers = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.Nvr.Private
{
    /// <summary>
    /// The same service seen through the NvrClientWrappers interface its other callers import:
    /// tunnel devices are the recorder's external devices, and the lists also work from connection info.
    /// </summary>
    internal partial class NvrStorageService : ClientWrappers.INvrStorageService
    {
        public Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct)
            => CreateExternalDeviceAsync(nvrDevice, cameraSerial, tunnelCredentials, WithPort(cameraAddress, cameraPort), ct);

        public Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct)
            => UpdateExternalDeviceAsync(nvrDevice, cameraSerial, tunnelCredentials, WithPort(cameraAddress, cameraPort), ct);

        async Task<IEnumerable<NvrListedStorageDevice>> ClientWrappers.INvrStorageService.ListStorageDevicesAsync(Device device, CancellationToken ct)
            => await ListStorageDevicesAsync(device, ct);

        public async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            return await ListStorageDevicesAsync(toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials), ct);
        }

        public Task<bool> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(nvrShareCreationInfo);

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            return storageClient.UpdateShareAsync(vapixDevice, nvrShareCreationInfo.Serial, ct, nvrShareCreationInfo.Quota, nvrShareCreationInfo.Description, nvrShareCreationInfo.UserName, nvrShareCreationInfo.Password).AwaitNvrRequestAsync();
        }

        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            var nvrNetworkShares = await storageClient.ListSharesAsync(vapixDevice, ct).AwaitNvrRequestAsync();
            return nvrNetworkShares.Select(ToListedNetworkShareInfo).ToReadOnlyList();
        }

        private static string WithPort(string address, uint port) => port == 0 ? address : $"{address}:{port}";
    }
}
