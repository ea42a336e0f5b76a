/*
 * Base for caches that refresh a key only on request and remember which keys refreshed
 * successfully. The plugin refresh checks that record and skips keys already marked. The public
 * refresh always reruns the subclass refresh and never marks. Remove clears both the mark and the
 * cached value.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class ManuallyRefreshedCacheBase<TKey, T> : CacheBase<TKey, T>, IManuallyRefreshedCache, ICachePlugin
    {
        private readonly IDictionary<TKey, bool> successfullyRefreshedCache = new Dictionary<TKey, bool>();

        async Task ICachePlugin.RefreshAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "RefreshAsync");

            // The lock guards only the dictionary, not the refresh, and is released before the
            // await.
            lock (successfullyRefreshedCache)
            {
                if (successfullyRefreshedCache.TryGetValue(GetCacheKey(camera), out var isSuccessfulRefresh) && isSuccessfulRefresh)
                {
                    return;
                }
            }

            await PerformRefreshAsync(camera);

            lock (successfullyRefreshedCache)
            {
                // Reached only if the refresh completed without throwing, so a failed refresh
                // leaves the key unmarked and the next plugin call retries it.
                successfullyRefreshedCache[GetCacheKey(camera)] = true;
            }
        }

        public Task RefreshAsync(Camera camera)
        {
            return PerformRefreshAsync(camera);
        }

        public void Remove(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "Remove");

            lock (successfullyRefreshedCache)
            {
                successfullyRefreshedCache.Remove(GetCacheKey(camera));
            }

            RemoveCachedValue(GetCacheKey(camera));
        }

        protected abstract Task PerformRefreshAsync(Camera camera);
        protected abstract TKey GetCacheKey(Camera camera);
    }
}
