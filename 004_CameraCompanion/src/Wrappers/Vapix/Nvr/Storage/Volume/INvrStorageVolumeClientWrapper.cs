using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume
{
    /// <summary>
    /// NVR storage volume client wrapper.
    /// </summary>
    public interface INvrStorageVolumeClientWrapper
    {
        /// <summary>
        /// Create NVR storage volume. Requires firmware 6.56
        /// </summary>
        Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(
            Device device, string serialNumber, int maxAge, CancellationToken ct);


        /// <summary>
        /// Update NVR storage volume, currently only NVR localdisk is supported. Requires firmware 6.56
        /// </summary>
        Task<bool> UpdateStorageVolumeAsync(Device device, string storageId, int maxAge, CancellationToken ct);


        /// <summary>
        /// List NVR storage volumes. Requires firmware 6.56
        /// </summary>
        Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// List NVR storage volumes using alternative connection info and credentials.
        /// </summary>
        Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(
            ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        /// Delete NVR storage volume, currently only NAS is supported. Requires firmware 6.56
        /// </summary>
        Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct);
    }
}
