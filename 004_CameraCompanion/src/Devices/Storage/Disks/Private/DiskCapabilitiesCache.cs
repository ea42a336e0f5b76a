/*
 * Caches, per device serial number, the disks a device reports together with each disk's
 * capabilities, fetched through the disk client wrapper and stored through the DeviceCacheBase
 * helpers. Only administrators trigger a fetch; for other users, refresh calls
 * SetLastCachedValueOrDefault instead. Refresh and removal for the same serial take the same
 * AsyncLock from a concurrent dictionary, so a removal cannot interleave with a fetch for that
 * device. Disks are keyed by Id through a private comparer. The default value is an empty
 * dictionary flagged false, and a fetched value is flagged true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Vapix.Disks;
using Common.Extensions;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.Disks.Private
{
    /// <summary>
    /// Caches the disk capabilities retrieved from the devices.
    /// </summary>
    [SingleInstance]
    internal class DiskCapabilitiesCache : DeviceCacheBase<DiskCapabilitiesInfo>, ICachePlugin, IDiskCapabilitiesCache, IDiskCache
    {
        /// <summary>
        /// Holds one lock per serial number, created on first use by RefreshAsync or RemoveAsync
        /// and never removed by this class.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> diskCapabilitiesCacheLocks = new ConcurrentDictionary<string, AsyncLock>();
        private readonly IDiskClientWrapper diskClientWrapper;
        private readonly ICurrentUserService currentUserService;
        private readonly ICameraService cameraService;

        public DiskCapabilitiesCache(IDiskClientWrapper diskClientWrapper, ITaskCache<string, DiskCapabilitiesInfo> taskCache, ICurrentUserService currentUserService, ICameraService cameraService)
            : base(taskCache)
        {
            this.diskClientWrapper = diskClientWrapper;
            this.currentUserService = currentUserService;
            this.cameraService = cameraService;
        }

        /// <inheritdoc />
        public RefreshPriority RefreshPriority => RefreshPriority.Normal;

        /// <inheritdoc />
        public async Task<IReadOnlyDictionary<Disk, DiskCapabilities>> GetDiskCapabilitiesAsync(string serialNumber)
        {
            return (await GetCachedValueAsync(serialNumber)).DiskCapabilities;
        }

        /// <inheritdoc />
        public Task<DiskCapabilitiesInfo> GetDiskInfoAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <inheritdoc />
        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Non-administrators never contact the device. The method returns normally after
            // setting the cached entry.
            if (this.currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                this.SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }

            // The lock is awaited with CancellationToken.None, so ct cannot cut short the wait for
            // the lock; ct reaches only the fetch.
            using (await this.diskCapabilitiesCacheLocks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                try
                {
                    // The base class is given GetDiskCapabilitiesAsync as the function that
                    // fetches a fresh value for this camera.
                    await this.UpdateDeviceCacheAsync(camera, ct, this.GetDiskCapabilitiesAsync);
                }
                catch (DeviceDiskException ex)
                {
                    // A disk exception replaces the entry with the empty default, whereas other
                    // failures go through SetLastCachedValueOrDefault. Both handlers rethrow, so
                    // the caller still sees the error.
                    Log.Warn($"Camera has storage issues. {camera}. {ex}");
                    this.UpdateCachedValue(camera.SerialNumber, this.GetDefaultValue());
                    throw;
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    Log.Warn($"Failed to get disk capabilities for {camera}, {ex}");
                    this.SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
            }
        }

        /// <inheritdoc />
        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            RequiresNotNull(cameras, nameof(cameras));

            // Cameras with a repeated serial are refreshed once. For example, serials A, A and B
            // start two refreshes. The returned task faults if any refresh throws, but only after
            // all of them have finished.
            return Task.WhenAll(cameras.DistinctBy(c => c.SerialNumber).Select(c => this.RefreshAsync(c, ct)));
        }

        /// <inheritdoc />
        public void Initialize(IEnumerable<Camera> cameras)
        {
            RequiresNotNull(cameras, nameof(cameras));

            // Serials are not de-duplicated here, so a repeated serial calls InitializeCachedValue
            // more than once.
            var serialNumbers = cameras.Select(c => c.SerialNumber);
            foreach (var serialNumber in serialNumbers)
            {
                this.InitializeCachedValue(serialNumber);
            }
        }

        /// <summary>
        /// Remove the camera from the cache if it's no longer being managed by the application.
        /// This can occur if a site delete operation was recently cancelled and the delete is in progress.
        /// The device must be removed otherwise the cache may request disk capabilities after the operation.
        /// </summary>
        public async Task RemoveAsync(Camera camera)
        {
            RequiresNotNull(camera, nameof(camera));

            var serialNumber = camera.SerialNumber;
            using (await this.diskCapabilitiesCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                // Check that this device is not being managed by the application before removal.
                if (cameraService.TryGetDevice(serialNumber) != null)
                {
                    return;
                }

                this.RemoveCachedValue(serialNumber);
            }
        }

        /// <inheritdoc/>
        protected override DiskCapabilitiesInfo GetDefaultValue()
        {
            // The same comparer is used as for fetched results, so lookups in the default value
            // also match disks by Id.
            return new DiskCapabilitiesInfo(new ReadOnlyDictionary<Disk, DiskCapabilities>(new Dictionary<Disk, DiskCapabilities>(new DiskEqualityComparer())), false);
        }

        /// <summary>
        /// Capabilities are requested one disk at a time, in list order. If any request throws, no
        /// partial result is returned and the exception reaches RefreshAsync.
        /// </summary>
        private async Task<DiskCapabilitiesInfo> GetDiskCapabilitiesAsync(Camera camera, CancellationToken ct)
        {
            var device = camera.Device;
            var disks = await diskClientWrapper.ListDisksAsync(device, ct);
            var diskCapabilities = new Dictionary<Disk, DiskCapabilities>(new DiskEqualityComparer());
            foreach (var disk in disks)
            {
                // Because the indexer is used, two listed disks with the same Id leave a single
                // entry holding the capabilities fetched last.
                diskCapabilities[disk] = await diskClientWrapper.GetCapabilitiesAsync(device, disk.Id, ct);
            }

            return new DiskCapabilitiesInfo(diskCapabilities, true);
        }

        private class DiskEqualityComparer : IEqualityComparer<Disk>
        {
            /// <summary>
            /// Disks are equal when their Ids are equal, including when both are null; no other
            /// field is compared.
            /// </summary>
            public bool Equals(Disk x, Disk y) => Equals(x?.Id, y?.Id);

            /// <summary>
            /// A null disk and a null Id both hash to 0, which matches Equals treating them as
            /// equal.
            /// </summary>
            public int GetHashCode(Disk obj) => obj?.Id?.GetHashCode() ?? 0;
        }
    }
}
