/*
 * Caches, per serial number, a read-only map from each disk on a device to its capabilities, read
 * through the disk client. A refresh invalidates the entry, lists the disks, fetches capabilities
 * one disk at a time and stores the result. On a Vapix failure it restores the last value or the
 * default and rethrows. Refresh and removal for one serial number are serialized by a per-serial
 * async lock, and disks are keyed by Id, so two Disk objects with the same Id count as one entry.
 */
namespace CameraCompanion.Devices.Storage.Private
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.Vapix;
    using Axis.Vapix.Disks;

    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Caching;

    [SingleInstance]
    internal class DiskCapabilitiesCache : DeviceCacheBase<IReadOnlyDictionary<Disk, DiskCapabilities>>, ICachePlugin, IDiskCapabilitiesCache
    {
        /// <summary>
        /// One lock per serial number, created on the first refresh or removal and kept afterwards.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> diskCapabilitiesCacheLocks = new ConcurrentDictionary<string, AsyncLock>();

        private readonly IDiskClient diskClient;
        private readonly ICameraConverter cameraConverter;

        public DiskCapabilitiesCache(
            [NotNull]IDiskClient diskClient,
            [NotNull]ICameraConverter cameraConverter)
        {
            this.diskClient = diskClient;
            this.cameraConverter = cameraConverter;
        }

        public Task<IReadOnlyDictionary<Disk, DiskCapabilities>> GetDiskCapabilitiesAsync(string serialNumber)
        {
            return this.GetCachedValueAsync(serialNumber);
        }

        public async Task<IReadOnlyCollection<Disk>> GetDisksAsync(string serialNumber)
        {
            var disks = await this.GetCachedValueAsync(serialNumber);
            // Returns a new list of the disks, taken from the cached map's keys.
            return disks.Keys.ToList().AsReadOnly();
        }

        public async Task RefreshAsync(Camera camera)
        {
            // Waits without a timeout for any refresh or removal already running for the same
            // serial number.
            using (await this.diskCapabilitiesCacheLocks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                this.InvalidateCachedValue(camera.SerialNumber);
                try
                {
                    var diskCapabilities = await this.GetDiskCapabilitiesAsync(camera);
                    this.UpdateCachedValue(camera.SerialNumber, diskCapabilities);
                }
                catch (VapixException ex)
                {
                    Log.Warn($"Failed to get disk capabilities for {camera}, {ex}");
                    // Only VapixException restores a value before rethrowing; other exceptions
                    // pass straight through.
                    this.SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns at once; the entry is dropped later, once the serial number's lock is free.
        /// </summary>
        public void Remove(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            // Fire and forget
            // ReSharper disable once UnusedVariable
            var _ = this.RemoveAsync(camera.SerialNumber).FailOnFaulted();
        }

        /// <summary>
        /// Uses the Id comparer too, so the empty default looks up disks the same way a fetched map
        /// does.
        /// </summary>
        protected override IReadOnlyDictionary<Disk, DiskCapabilities> GetDefaultValue()
        {
            var emptyCollection = new Dictionary<Disk, DiskCapabilities>(new DiskEqualityComparer());
            return new ReadOnlyDictionary<Disk, DiskCapabilities>(emptyCollection);
        }

        private async Task<IReadOnlyDictionary<Disk, DiskCapabilities>> GetDiskCapabilitiesAsync(Camera camera)
        {
            var vapixDevice = this.cameraConverter.ToVapixDevice(camera);
            var disks = await this.diskClient.ListDisksAsync(vapixDevice, CancellationToken.None);

            var diskCapabilities = new Dictionary<Disk, DiskCapabilities>(new DiskEqualityComparer());
            // One capability request per disk, in list order; a later disk with an Id already seen
            // overwrites the earlier entry.
            foreach (var disk in disks)
            {
                diskCapabilities[disk] = await this.diskClient.GetCapabilitiesAsync(vapixDevice, disk.Id, CancellationToken.None);
            }

            return new ReadOnlyDictionary<Disk, DiskCapabilities>(diskCapabilities);
        }

        private async Task RemoveAsync(string serialNumber)
        {
            using (await this.diskCapabilitiesCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                this.RemoveCachedValue(serialNumber);
            }
        }

        /// <summary>
        /// Disks are equal when their Ids are equal; two null Ids also match, and a null disk or Id
        /// hashes to 0.
        /// </summary>
        private class DiskEqualityComparer : IEqualityComparer<Disk>
        {
            public bool Equals(Disk x, Disk y)
            {
                return Equals(x?.Id, y?.Id);
            }

            public int GetHashCode(Disk obj)
            {
                return obj?.Id?.GetHashCode() ?? 0;
            }
        }
    }
}
