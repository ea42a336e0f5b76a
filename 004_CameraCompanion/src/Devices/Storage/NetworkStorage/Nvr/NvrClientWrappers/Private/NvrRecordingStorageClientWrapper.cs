/*
 * Reads and sets recording storage limits on an NVR through the recording storage client. Each
 * operation has two overloads. One takes a Device and converts it asynchronously; the other builds
 * the VAPIX device synchronously from connection info and credentials, so it needs no Device
 * instance. Every call goes through NvrClientCallsWrapper.AwaitNvrRequestAsync. The getters return
 * the whole response, while the setters reduce it to whether the status was Success.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Vapix.Nvr;
    using Axis.Vapix.Recordings.Storage;
    using Cameras;
    using DeviceConnection;

    /// <summary>
    /// Asynchronous wrapper for the calls to the <see cref="RecordingStorageClient"/>.
    /// </summary>
    /// <remarks>
    /// Operations wrapped on this client allow to retrieve or set the recording storage limits of an <see cref="Device"/>.
    /// </remarks>
    internal class NvrRecordingStorageClientWrapper : INvrRecordingStorageClientWrapper
    {
        private readonly IRecordingStorageClient recordingStorageClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrRecordingStorageClientWrapper"/> class.
        /// </summary>
        /// <param name="recordingStorageClient">An <see cref="IRecordingStorageClient"/> instance,
        /// that offers methods to set/retrieve recording storage limits in an NVR.</param>
        /// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/> instance, that is
        /// in charge of converting a Camera Companion device to a VAPIX device.</param>
        public NvrRecordingStorageClientWrapper(IRecordingStorageClient recordingStorageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.recordingStorageClient = recordingStorageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <inheritdoc />
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(
            Device device,
            CancellationToken ct,
            string diskId = null)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // diskId is passed through unchanged, including null. The response is returned as is,
            // so callers check its status themselves.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                recordingStorageClient.GetRecordingStorageLimitsAsync(vapixDevice, ct, diskId));
        }

        /// <inheritdoc />
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            CancellationToken ct,
            string diskId = null)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            // Both inputs are needed to build the VAPIX device directly, so each is checked before
            // the conversion.
            Parameter.RequiresNotNull(credentials, nameof(credentials));


            // Unlike the Device overload, this conversion is synchronous and not awaited.
            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                recordingStorageClient.GetRecordingStorageLimitsAsync(vapixDevice, ct, diskId));
        }

        /// <inheritdoc />
        public async Task<bool> SetRecordingStorageLimitAsync(Device device, string diskId, long size, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            // The size must be 0 or at least 1048576 (1024 * 1024). For example, 500000 is
            // rejected, while 0 and 2097152 pass.
            Parameter.Requires(size >= 1048576 || size == 0, nameof(size));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                recordingStorageClient.SetRecordingStorageLimitAsync(vapixDevice, diskId, size, ct));

            // Any status other than Success gives false instead of throwing, so callers see only a
            // yes or no answer.
            return response.Status == RecordingStorageResult.Success;
        }

        /// <inheritdoc />
        public async Task<bool> SetRecordingStorageLimitAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            string diskId,
            long size,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            // Same size rule as the Device overload: 0 or at least 1048576.
            Parameter.Requires(size >= 1048576 || size == 0, nameof(size));

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                recordingStorageClient.SetRecordingStorageLimitAsync(vapixDevice, diskId, size, ct));

            // Reduced to a bool in the same way as the Device overload.
            return response.Status == RecordingStorageResult.Success;
        }
    }
}
