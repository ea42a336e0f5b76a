/*
 * Creates, updates, lists and deletes storage volumes on a device through the storage volume
 * client. Each method validates its arguments, converts the Device into its VAPIX form, and routes
 * the client call through NvrClientCallsWrapper.AwaitNvrRequestAsync before reading the response.
 * Create and update also pause 500 ms after the request returns, so a caller running them back to
 * back waits at least that long per call.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Nvr;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    internal class NvrStorageVolumeService : INvrStorageVolumeService
    {
        private readonly IStorageVolumeClient storageVolumeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrStorageVolumeService(IStorageVolumeClient storageVolumeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageVolumeClient = storageVolumeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(
            Device device,
            string serialNumber,
            int maxAge,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // maxAge must be positive; zero or negative values are rejected before any request is
            // sent.
            Parameter.Requires(maxAge > 0);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var result = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.CreateStorageVolumeAsync(vapixDevice, serialNumber, maxAge, ct));

            // Besides NvrDiskResult.OK, a status whose integer value is 170 also counts as
            // success, and result.Data is handed back whatever the status.
            var success = result.Status == NvrDiskResult.OK || (int)result.Status == 170;
            // The delay uses ct, so cancelling during the pause throws instead of returning a
            // result, even though the request has already completed.
            await Task.Delay(500, ct);

            return new CreateStorageVolumeResult(success, result.Data);
        }

        public async Task<bool> UpdateStorageVolumeAsync(
            Device device,
            string storageId,
            int maxAge,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);
            Parameter.Requires(maxAge > 0);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var result = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.UpdateStorageVolumeAsync(vapixDevice, storageId, maxAge, ct));

            // Same 500 ms cancellable pause as creation, taken before the status is checked.
            await Task.Delay(500, ct);

            return result.Status == NvrDiskResult.OK;
        }

        public async Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageVolumeClient.ListStorageVolumesAsync(vapixDevice, ct));

            // The Select is deferred, so each volume is wrapped in an NvrStorageVolumeInfo only
            // when the caller enumerates the result.
            return response.Data.Select(volume => new NvrStorageVolumeInfo(volume));
        }

        public async Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var result = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.DeleteStorageVolumeAsync(vapixDevice, storageId, ct));

            // Unlike creation, only NvrDiskResult.OK means true here.
            return result.Status == NvrDiskResult.OK;
        }
    }
}
