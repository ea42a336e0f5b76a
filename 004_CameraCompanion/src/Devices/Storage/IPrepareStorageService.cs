/*
 * Prepares device storage for recording on SD cards, existing network shares or new shares, and
 * provides steps that detach shares again. The prepare and add methods return the resulting Disk
 * or disks. Their optional maxCleanUpAge comes last, so callers may leave it null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;

namespace CameraCompanion.Devices.Storage
{
    public interface IPrepareStorageService
    {
        Task<IReadOnlyList<Disk>> PrepareSDCardsAsync(Device device, IEnumerable<Disk> disks, CancellationToken ct, int? maxCleanUpAge = null);
        Task<Disk> PrepareNetworkShareAsync(Device device, Disk disk, CancellationToken ct, int? maxCleanUpAge = null);
        Task<Disk> PrepareNewNetworkShareAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct, int? maxCleanUpAge = null);
        /// <summary>
        /// Identifies the share by its nice name rather than by a disk or share id.
        /// </summary>
        Task UnbindAndRemoveExistingNetworkShareAsync(Device device, string niceName, CancellationToken ct);
        Task<Disk> AddAndMountNewNetworkShareAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct, int? maxCleanUpAge = null);
        /// <summary>
        /// Takes no share identifier, only the device.
        /// </summary>
        Task UnmountAndUnbindExistingNetworkShareAsync(Device device, CancellationToken ct);
    }
}
