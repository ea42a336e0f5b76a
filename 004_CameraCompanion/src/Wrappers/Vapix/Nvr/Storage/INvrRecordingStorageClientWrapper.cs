using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage
{
    /// <summary>
    /// NVR recording storage client wrapper.
    /// </summary>
    public interface INvrRecordingStorageClientWrapper
    {
        /// <summary>
        /// Get storage limits for storage locations.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="diskId">Optional disk to check, tells VAPIX to return storage limit for this disk only.</param>
        /// <remarks>
        /// Storage limits contains following values: percentage, absolute, limitLevel (enabled, warning or alarm).
        /// </remarks>
        Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> 
            GetRecordingStorageLimitsAsync(Device device, CancellationToken ct, string diskId = null);

        /// <summary>
        /// Get storage limits for storage locations. Alternative connectionInfo and credentials require are used.
        /// </summary>
        /// <param name="connectionInfo">Device connection information.</param>
        /// <param name="credentials">Device authentication information.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="diskId">Optional disk to check, tells VAPIX to return storage limit for this disk only.</param>
        /// <remarks>
        /// Storage limits contains following values: percentage, absolute, limitLevel (enabled, warning or alarm).
        /// </remarks>
        Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>>
            GetRecordingStorageLimitsAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, 
                CancellationToken ct, string diskId = null);

        /// <summary>
        /// Set storage limit with a specific disk id.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id to use for limit.</param>
        /// <param name="size">Size in bytes.</param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task<bool> SetRecordingStorageLimitAsync(Device device, string diskId, long size, CancellationToken ct);

        /// <summary>
        /// Set storage limit with a specific disk id. Alternative connectionInfo and credentials are used.
        /// </summary>
        /// <param name="connectionInfo">Device connection information.</param>
        /// <param name="credentials">Device authentication information.</param>
        /// <param name="diskId">Disk id to use for limit.</param>
        /// <param name="size">Size in bytes.</param>
        /// <param name="ct"></param>
        /// <returns><see cref="bool"/></returns>
        Task<bool> SetRecordingStorageLimitAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
            string diskId, long size, CancellationToken ct);
    }
}
