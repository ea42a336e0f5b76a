/*
 * Reads and sets recording storage limits on a device: each method checks its arguments, converts
 * the Device into its VAPIX form, and sends the request through the recording storage client,
 * wrapped by NvrClientCallsWrapper.AwaitNvrRequestAsync. The read hands back the whole response,
 * status and limits, while the write reduces its response to a bool.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Nvr;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    internal class NvrRecordingStorageService : INvrRecordingStorageService
    {
        private readonly IRecordingStorageClient recordingStorageClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrRecordingStorageService(IRecordingStorageClient recordingStorageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.recordingStorageClient = recordingStorageClient; 
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(
            Device device,
            CancellationToken ct,
            string diskId = null)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.GetRecordingStorageLimitsAsync(vapixDevice, ct, diskId));
        }

        public async Task<bool> SetRecordingStorageLimitAsync(
            Device device,
            string diskId,
            long size,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            // Sizes below 1048576 are rejected before any device conversion or request happens.
            Parameter.Requires(size >= 1048576L);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.SetRecordingStorageLimitAsync(vapixDevice, diskId, size, ct));

            // Only RecordingStorageResult.OK counts as success; any other status in the response
            // yields false.
            return response.Status == RecordingStorageResult.OK;
        }
    }
}
