/*
 * Device-level variant of the manually refreshed cache, keyed by serial number, so all cameras of
 * one device share one entry, one success mark and one async lock. A plugin refresh runs the
 * subclass refresh until one succeeds, and a public refresh always runs it. Removal is queued
 * behind the same lock.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class ManuallyRefreshedDeviceCacheBase<T> : DeviceCacheBase<T>, IManuallyRefreshedCache, ICachePlugin
    {
        private readonly ICameraService cameraService;
        private readonly IDictionary<string, bool> successfullyRefreshedCache = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, AsyncLock> locks = new ConcurrentDictionary<string, AsyncLock>();

        /// <summary>
        /// The camera service is consulted only on removal, to see whether the device still has
        /// cameras.
        /// </summary>
        protected ManuallyRefreshedDeviceCacheBase(ICameraService cameraService)
        {
            this.cameraService = cameraService;
        }

        async Task ICachePlugin.RefreshAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "RefreshAsync");

            using (await locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                // A second camera of a device that has already been refreshed returns here without
                // refreshing, because the mark is kept per serial number.
                if (successfullyRefreshedCache.TryGetValue(camera.SerialNumber, out var isSuccessfulRefresh) && isSuccessfulRefresh)
                {
                    return;
                }

                await PerformRefreshAsync(camera);

                successfullyRefreshedCache[camera.SerialNumber] = true;
            }
        }

        public async Task RefreshAsync(Camera camera)
        {
            using (await locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                await PerformRefreshAsync(camera);
            }
        }

        public void Remove(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "Remove");

            RemoveAsync(camera).FailOnFaulted();
        }

        private async Task RemoveAsync(Camera camera)
        {
            using (await locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                // The entry is kept while the camera service still lists any camera for this
                // serial number. For example, if the query returns one remaining camera, the value
                // survives until a later removal finds none.
                if (!cameraService.GetCamerasForDevice(camera.SerialNumber).Any())
                {
                    successfullyRefreshedCache.Remove(camera.SerialNumber);
                    RemoveCachedValue(camera.SerialNumber);
                }
            }
        }

        protected abstract Task PerformRefreshAsync(Camera camera);
    }
}
