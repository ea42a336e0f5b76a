/*
 * Shared base for per-NVR caches keyed by serial number, where subclasses supply only the fetch
 * from a device and the default value. A refresh first looks the serial up in the NVR service,
 * then runs through the task cache. The fetch runs under the device serial locker's lock for that
 * serial, which removal also takes. A failed fetch is logged and the cache falls back through
 * SetLastCachedValueOrDefault. The error is then rethrown, so it still reaches the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    internal abstract class NvrCacheBase<T> : CacheBase<string, T>, IDeviceCachePlugin
    {
        private readonly INvrService nvrService;
        private readonly IDeviceSerialLocker deviceSerialLocker;
        private readonly ISimpleTaskCache<string> taskCache;

        protected NvrCacheBase(INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache)
        {
            this.nvrService = nvrService;
            this.deviceSerialLocker = deviceSerialLocker;
            this.taskCache = taskCache;
        }

        public void Initialize(string serialNumber)
        {
            InitializeCachedValue(serialNumber);
        }

        public Task RefreshAsync(string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial);
            if (nvrService.TryGetDevice(serial, out var device))
            {
                // The task cache is keyed by cache type and serial, so refreshes of different
                // caches for the same serial never join each other's task, even through a shared
                // task cache.
                return taskCache.RunAsync($"{GetType().FullName}|{serial}", RefreshCacheInternal(device, ct));
            }

            // A serial the NVR service does not know completes at once without touching the cache.
            return Task.CompletedTask;
        }

        public async Task RemoveAsync(string serial)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial);
            using (await deviceSerialLocker.LockAsync(serial))
            {
                RemoveCachedValue(serial);
            }
        }

        private Func<Task> RefreshCacheInternal(Device device, CancellationToken ct)
        {
            // Returned as a delegate, so nothing is locked or fetched until the task cache invokes
            // it.
            return async () =>
            {
                using (await deviceSerialLocker.LockAsync(device.SerialNumber))
                {
                    try
                    {
                        Log.Info($"Refreshing cache {GetType()} for {device}.");
                        // Invalidation comes before the fetch, and the update happens only after
                        // the fetch succeeds.
                        InvalidateCachedValue(device.SerialNumber);
                        Log.Debug($"Retrieving cache {GetType()} for {device.SerialNumber}.");
                        var cacheValue = await RetrieveCacheValueAsync(device, ct);
                        Log.Debug($"Setting value on cache {GetType()} for {device}.");
                        UpdateCachedValue(device.SerialNumber, cacheValue);
                    }
                    catch (Exception e) when (e.IsNotFatal())
                    {
                        Log.Warn($"Failed refreshing cache {GetType()} for {device}.\n{e}.");
                        SetLastCachedValueOrDefault(device.SerialNumber);
                        // Rethrowing after the fallback makes the refresh task fault, so callers
                        // of RefreshAsync still see the failure.
                        throw;
                    }
                }
            };
        }

        protected abstract Task<T> RetrieveCacheValueAsync(Device device, CancellationToken ct);
    }
}
