/*
 * Caches the list of applications installed on each camera, keyed by serial number, on top of
 * DeviceCacheBase and a task cache. A refresh queries the camera only when the current user is an
 * administrator. Otherwise, or when the query fails, the cache falls back to the last cached value
 * or the empty default. Initialize seeds one entry per distinct serial number, and RemoveAsync
 * drops an entry under a per-serial lock unless the camera service knows the serial again.
 */
namespace CameraCompanion.Devices.Applications.Private
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Extensions;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.Vapix.Applications;

    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Service.Cache;
    using CameraCompanion.Configuration.Caching;
    using CameraCompanion.Sites.Access.User;
    using CameraCompanion.Wrappers.Vapix.Application;

    [SingleInstance]
    internal class InstalledApplicationsCache : DeviceCacheBase<IReadOnlyCollection<CameraApplication>>, ICachePlugin, IInstalledApplicationsCache
    {
        private readonly ICurrentUserService currentUserService;
        private readonly ICameraService cameraService;
        private readonly IApplicationClientWrapper applicationClientWrapper;
        /// <summary>
        /// Each serial number gets one lock, created on its first removal and never taken out of
        /// the dictionary, so concurrent RemoveAsync calls for the same serial run one at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> installedAcapsCacheLocks = new();

        public InstalledApplicationsCache(
            ITaskCache<string, IReadOnlyCollection<CameraApplication>> taskCache,
            ICurrentUserService currentUserService,
            ICameraService cameraService,
            IApplicationClientWrapper applicationClientWrapper)
            : base(taskCache)
        {
            this.currentUserService = currentUserService;
            this.cameraService = cameraService;
            this.applicationClientWrapper = applicationClientWrapper;
        }

        public RefreshPriority RefreshPriority
        {
            get { return RefreshPriority.Normal; }
        }

        public Task<IReadOnlyCollection<CameraApplication>> GetInstalledApplicationsAsync(string serialNumber)
        {
            return this.GetCachedValueAsync(serialNumber);
        }

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Only administrators trigger a camera query; other users leave the cache on its
            // previous list or the empty default.
            if (this.currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                this.SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }

            try
            {
                await this.UpdateDeviceCacheAsync(camera, ct, this.GetInstalledAcapsFromCameraAsync);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Could not update the cache with installed acaps from: {camera}, {ex}");

                // The fallback value is set before rethrowing, so the cache still holds a value
                // for this serial while the caller sees the exception.
                this.SetLastCachedValueOrDefault(camera.SerialNumber);
                throw;
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras);
            // Cameras sharing a Device are refreshed once, through the first camera of each group.
            // A failure in any group faults the combined task after all groups finish.
            return Task.WhenAll(cameras.GroupBy(c => c.Device).Select(g => this.RefreshAsync(g.First(), ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            // Serial numbers are deduplicated so that each cache entry is initialised only once.
            var serialNumbers = cameras.Select(c => c.SerialNumber).Distinct();
            foreach (var serialNumber in serialNumbers)
            {
                this.InitializeCachedValue(serialNumber);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            var serialNumber = camera.SerialNumber;
            var cameraRemovalLock = this.installedAcapsCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock());

            using (await cameraRemovalLock.LockAsync(CancellationToken.None))
            {
                // If the camera service still resolves this serial, the entry is kept, because the
                // camera counts as present again.
                if (this.cameraService.TryGetDevice(camera.SerialNumber, out _))
                {
                    // the camera has been removed and re-added before the lock was taken
                    return;
                }

                this.RemoveCachedValue(serialNumber);
            }
        }

        protected override IReadOnlyCollection<CameraApplication> GetDefaultValue()
        {
            // An empty array is the value for serial numbers that have no fetched result.
            return new CameraApplication[0];
        }

        private async Task<IReadOnlyCollection<CameraApplication>> GetInstalledAcapsFromCameraAsync(Camera camera, CancellationToken ct)
        {
            var applications = await this.applicationClientWrapper.ListInstalledApplicationsAsync(camera.Device, ct);
            // The listing is copied into a list and wrapped read-only, so callers of the cache
            // cannot modify the stored collection.
            return applications.ToList().AsReadOnly();
        }
    }
}
