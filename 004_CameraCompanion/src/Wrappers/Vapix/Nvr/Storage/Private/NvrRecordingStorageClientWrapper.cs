/*
 * Reads and sets per-disk recording storage limits on an NVR. Every operation comes in two forms.
 * One takes the application's Device and converts it asynchronously; the other builds a
 * VapixDevice synchronously from connection details and credentials. Both forms send the request
 * through NvrClientCallsWrapper.AwaitNvrRequestAsync. Reads return the client's NvrResponse
 * unchanged, while writes collapse the response status into a bool.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private
{
    class NvrRecordingStorageClientWrapper : INvrRecordingStorageClientWrapper
    {
        private readonly IRecordingStorageClient recordingStorageClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrRecordingStorageClientWrapper(IRecordingStorageClient recordingStorageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.recordingStorageClient = recordingStorageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// diskId defaults to null and is forwarded unchanged, with no check.
        /// </summary>
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(Device device, CancellationToken ct, string diskId = null)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.GetRecordingStorageLimitsAsync(vapixDevice, ct, diskId));
        }

        /// <summary>
        /// This read variant performs no size or disk check; only the connection details and
        /// credentials are required.
        /// </summary>
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
                    CancellationToken ct, string diskId = null)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.GetRecordingStorageLimitsAsync(vapixDevice, ct, diskId));
        }

        public async Task<bool> SetRecordingStorageLimitAsync(Device device, string diskId, long size, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            // Accepts zero or any size of at least 1048576, checked before the device is
            // contacted. For example, 0 and 1048576 pass, while 1048575 and any negative value
            // fail.
            Parameter.Requires(size >= 1048576 || size == 0);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var resultResponse = await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.SetRecordingStorageLimitAsync(vapixDevice, diskId, size, ct));

            // Only RecordingStorageResult.Success yields true; every other status becomes false,
            // so callers do not see the specific failure reason.
            return resultResponse.Status == RecordingStorageResult.Success;
        }

        /// <summary>
        /// Same validation and result rules as the Device overload, but the VapixDevice is built
        /// synchronously from connection details, so no Device instance is needed.
        /// </summary>
        public async Task<bool> SetRecordingStorageLimitAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string diskId, long size, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Parameter.Requires(size >= 1048576 || size == 0);

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

            var resultResponse = await NvrClientCallsWrapper.AwaitNvrRequestAsync(recordingStorageClient.SetRecordingStorageLimitAsync(vapixDevice, diskId, size, ct));

            return resultResponse.Status == RecordingStorageResult.Success;
        }
    }
}
