/*
 * Contract for managing a device's storage disks: listing the configurable disks, formatting,
 * mounting and unmounting by disk ID, and reading or setting automatic cleanup per disk group. The
 * format and cleanup-setting calls take no cancellation token, unlike the others.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage
{
    public interface IDiskStorageService
    {
        Task<IList<Disk>> GetConfigurableDisksAsync(Device device, CancellationToken ct);

        Task FormatDiskAsync(Device device, string diskId, DiskFileSystem fileSystem);

        Task MountDiskAsync(Device device, string diskId, CancellationToken ct);

        Task UnmountDiskAsync(Device device, string diskId, CancellationToken ct);

        /// <summary>
        /// cleanupMaxAge is an int?, and the matching getter also returns int?, so null is a valid
        /// value in both directions.
        /// </summary>
        Task SetAutomaticDiskCleanupAsync(Device device, string diskGroup, int? cleanupMaxAge);

        Task<int?> GetAutomaticDiskCleanupMaxAgeAsync(Device device, string diskGroup, CancellationToken ct);
    }
}
