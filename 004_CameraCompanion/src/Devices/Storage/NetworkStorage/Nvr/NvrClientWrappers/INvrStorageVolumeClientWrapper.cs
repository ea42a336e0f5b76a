/*
 * Declares NVR storage volume operations: create a volume for a camera serial number with a
 * maximum age, update that age or delete a volume by storage id, and list volumes either through a
 * Device or through raw connection info with credentials.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using Info;
    using System.Threading.Tasks;
    using Providers;

    public interface INvrStorageVolumeClientWrapper
    {
        Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(Device device, string serialNumber, int maxAge, CancellationToken ct);

        Task<bool> UpdateStorageVolumeAsync(Device device, string storageId, int maxAge, CancellationToken ct);

        Task<IEnumerable<Info.NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct);
        Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);

        Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct);
    }
}
