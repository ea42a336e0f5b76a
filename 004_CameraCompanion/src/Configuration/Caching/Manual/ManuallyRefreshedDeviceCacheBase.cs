/*
 * Keeps a per-device cached value of type T that is refreshed only on request, and remembers per
 * serial number whether the last refresh succeeded, so plain refreshes skip devices already done
 * while forced ones always run. Refresh, removal and result updates for one serial number all take
 * the same AsyncLock from the locks map, so they never interleave for that device. A refresh goes
 * through the task cache keyed by serial number, marks the device as not refreshed, asks the
 * subclass for the value and stores it, marking success only for a non-null value. Removal drops
 * the value and the flag unless the device is connected again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Caching.Manual
{
    public abstract class ManuallyRefreshedDeviceCacheBase<T> : CacheBase<string, T>, IDeviceCache
    {
        private readonly ICameraService cameraService;
        private readonly ISimpleTaskCache<string> taskCache;

        protected ManuallyRefreshedDeviceCacheBase(ICameraService cameraService, ISimpleTaskCache<string> taskCache)
        {
            this.cameraService = cameraService;
            this.taskCache = taskCache;
        }

        /// <summary>
        /// One lock per serial number, created on first use; no code here removes an entry, not
        /// even RemoveAsync.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> locks =
            new ConcurrentDictionary<string, AsyncLock>();

        /// <summary>
        /// True only after a refresh stored a non-null value; a missing entry counts as not
        /// refreshed, so the next plain refresh runs.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> successfullyRefreshedCache =
            new ConcurrentDictionary<string, bool>();

        public Task RefreshAsync(Camera camera)
        {
            return PerformRefreshAsync(camera, false);
        }

        /// <summary>
        /// Refreshes all cameras concurrently; the returned task completes when every refresh has,
        /// and faults if any of them faults.
        /// </summary>
        public Task RefreshAsync(IEnumerable<Camera> cameras)
        {
            return Task.WhenAll(cameras.Select(RefreshAsync));
        }

        public Task ForceRefreshAsync(Camera camera)
        {
            return PerformRefreshAsync(camera, true);
        }

        public Task ForceRefreshAsync(IEnumerable<Camera> cameras)
        {
            return Task.WhenAll(cameras.Select(ForceRefreshAsync));
        }

        public async Task RemoveAsync(Camera camera)
        {
            camera.RequiresNotNull();

            // Waiting for the device lock lets a running refresh finish before removal decides
            // whether to drop the cache.
            using (await locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                // Check if device is connected again in the meantime.
                if (cameraService.TryGetDevice(camera.SerialNumber) != null)
                {
                    // Device is connected again, don't remove this cache.
                    return;
                }
                
                bool _;
                successfullyRefreshedCache.TryRemove(camera.SerialNumber, out _);
                RemoveCachedValue(camera.SerialNumber);
            }
        }

        /// <summary>
        /// Takes the device lock, so it waits behind any refresh or removal in progress for that
        /// serial; storing false makes the next plain refresh run again.
        /// </summary>
        internal async Task SetRefreshResultAsync(string serial, bool result)
        {
            using (await locks.GetOrAdd(serial, _ => new AsyncLock()).LockAsync())
            {
                successfullyRefreshedCache[serial] = result;
            }
        }

        protected abstract Task<T> RetrieveValueFromDeviceAsync(Device device);

        protected Task PerformRefreshAsync(Camera camera, bool force)
        {
            return taskCache.RunAsync(
                camera.SerialNumber,
                async () =>
                    {
                        using (await locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
                        {
                            if (!force && HasCameraSuccessfullyRefreshedBefore(camera))
                            {
                                return;
                            }

                            // Cleared before the attempt so that an exception or a null value
                            // leaves it false and the next non-forced refresh tries again.
                            SetDeviceRefreshResult(camera.Device, false);

                            try
                            {
                                await RefreshCacheValueAsync(camera.Device);
                            }
                            catch (Exception ex) when (ex.IsNotFatal())
                            {
                                // On a non-fatal failure the entry goes through
                                // SetLastCachedValueOrDefault, the same path as a null result, and
                                // the exception is still rethrown to the caller.
                                SetLastCachedValueOrDefault(camera.SerialNumber);
                                throw;
                            }
                        }
                    });
        }

        private async Task RefreshCacheValueAsync(Device device)
        {
            Log.Info($"Refreshing cache for {device}.");

            // The old value is invalidated before the device is queried; a null result is not
            // stored but passed to SetLastCachedValueOrDefault, leaving the success flag false.
            InvalidateCachedValue(device.SerialNumber);

            var newValue = await RetrieveValueFromDeviceAsync(device);
            if (newValue != null)
            {
                UpdateCachedValue(device.SerialNumber, newValue);
                SetDeviceRefreshResult(device, true);
            }
            else
            {
                SetLastCachedValueOrDefault(device.SerialNumber);
            }
        }

        private bool HasCameraSuccessfullyRefreshedBefore(Camera camera)
        {
            bool wasSuccessful;
            return successfullyRefreshedCache.TryGetValue(camera.SerialNumber, out wasSuccessful) && wasSuccessful;
        }

        private void SetDeviceRefreshResult(Device device, bool result)
        {
            successfullyRefreshedCache.AddOrUpdate(device.SerialNumber, s1 => result, (s2, v) => result);
        }
    }
}
