/*
 * Contract for storage operations on a VapixDevice. It covers listing configurable disks;
 * mounting, unmounting and formatting them; reading and setting the automatic cleanup age per disk
 * group; and testing, connecting, modifying, binding, unbinding and listing network shares.
 * Connect, modify and bind each return a string. Formatting, setting cleanup, connecting,
 * modifying and binding take no cancellation token, while the other calls do.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage
{
    public interface IStorageService
    {
        Task<IList<Disk>> GetConfigurableDisksAsync(VapixDevice device, CancellationToken ct);
        Task<NetworkShareTestResult> TestNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare, CancellationToken cancellationToken);
        Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);
        Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);
        Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem);
        /// <summary>
        /// cleanupMaxAge is nullable, matching the nullable value
        /// GetAutomaticDiskCleanupMaxAgeAsync returns.
        /// </summary>
        Task SetAutomaticDiskCleanupAsync(VapixDevice device, string diskGroup, int? cleanupMaxAge);
        Task<int?> GetAutomaticDiskCleanupMaxAgeAsync(VapixDevice device, string diskGroup, CancellationToken ct);
        Task<string> ConnectNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare);
        Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, NetworkShareInfo networkShare);
        /// <summary>
        /// autoMount defaults to false, so callers that omit it bind without requesting automatic
        /// mounting.
        /// </summary>
        Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, bool autoMount = false);
        Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct);
        Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct);
    }
}
