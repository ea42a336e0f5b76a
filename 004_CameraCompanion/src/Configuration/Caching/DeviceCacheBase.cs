/*
 * Caches one value per device, keyed by serial number. UpdateDeviceCacheAsync reopens the entry,
 * produces the value through the shared task cache and publishes it. If the provider throws,
 * UpdateCachedValue is not reached and the entry stays pending.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class DeviceCacheBase<T> : CacheBase<string, T>, IDeviceCache
    {
        private readonly ITaskCache<string, T> taskCache;

        protected DeviceCacheBase(ITaskCache<string, T> taskCache)
        {
            this.taskCache = taskCache;
        }

        protected async Task UpdateDeviceCacheAsync(Camera camera, CancellationToken ct, Func<Camera, CancellationToken, Task<T>> valueProvider)
        {
            // Invalidating first makes readers wait for the new value instead of reading the old
            // one.
            InvalidateCachedValue(camera.SerialNumber);
            var parsedValue = await taskCache.RunAsync(camera.SerialNumber, () => valueProvider(camera, ct), false);
            UpdateCachedValue(camera.SerialNumber, parsedValue);
        }
    }
}
