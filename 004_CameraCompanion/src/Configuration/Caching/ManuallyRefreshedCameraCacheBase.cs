/*
 * Per-camera variant of the manually refreshed cache that serializes refresh and removal for each
 * camera id with its own async lock. A plugin refresh runs the subclass refresh until one
 * succeeds, a public refresh always runs it, and removal clears the mark and the cached value
 * under the same lock.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Axis.Core.Contracts;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class ManuallyRefreshedCameraCacheBase<T> : CameraCacheBase<T>, IManuallyRefreshedCache, ICachePlugin
    {
        private readonly IDictionary<CameraId, bool> successfullyRefreshedCache = new ConcurrentDictionary<CameraId, bool>();
        private readonly ConcurrentDictionary<CameraId, AsyncLock> locks = new ConcurrentDictionary<CameraId, AsyncLock>();

        async Task ICachePlugin.RefreshAsync(Camera camera)
        {
            // Holding the camera's lock across the check, the refresh and the mark means
            // concurrent plugin refreshes for one camera run the refresh only once. A refresh that
            // throws leaves no mark.
            using (await locks.GetOrAdd(camera.Id, _ => new AsyncLock()).LockAsync())
            {
                if (successfullyRefreshedCache.TryGetValue(camera.Id, out var isSuccessfulRefresh) && isSuccessfulRefresh)
                {
                    return;
                }

                await PerformRefreshAsync(camera);

                successfullyRefreshedCache[camera.Id] = true;
            }
        }

        public async Task RefreshAsync(Camera camera)
        {
            using (await locks.GetOrAdd(camera.Id, _ => new AsyncLock()).LockAsync())
            {
                await PerformRefreshAsync(camera);
            }
        }

        public void Remove(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "Remove");

            // Removal is not awaited, so it takes effect only after any refresh holding this
            // camera's lock has finished.
            RemoveAsync(camera).FailOnFaulted();
        }

        private async Task RemoveAsync(Camera camera)
        {
            using (await locks.GetOrAdd(camera.Id, _ => new AsyncLock()).LockAsync())
            {
                successfullyRefreshedCache.Remove(camera.Id);
                RemoveCachedValue(camera.Id);
            }
        }

        protected abstract Task PerformRefreshAsync(Camera camera);
    }
}
