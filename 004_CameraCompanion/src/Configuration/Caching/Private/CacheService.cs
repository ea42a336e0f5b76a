/*
 * Coordinates all cache plugins for cameras: refreshing them on request, force-refreshing the
 * manually refreshed caches, and removing caches when cameras leave the camera collection. Every
 * path first takes the configuration lock for the cameras involved and does its cache work while
 * holding it. Within the lock, plugin calls start together and are awaited with Task.WhenAll.
 * Removal is not a public method but is driven by a subscription set up in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Common;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Caching.Private
{
    [SingleInstance]
    internal class CacheService : ICacheService
    {
        private readonly IEnumerable<ICachePlugin> cachePlugins;
        private readonly ICameraService cameraService;
        private readonly IConfigurationLocker configurationLocker;
        private readonly IEnumerable<IManuallyRefreshedCache> manualCaches;
        public CacheService(
            ICameraChangedService cameraChangedService,
            IEnumerable<ICachePlugin> cachePlugins,
            ICameraService cameraService,
            IConfigurationLocker configurationLocker,
            IEnumerable<IManuallyRefreshedCache> manualCaches)
        {
            this.cachePlugins = cachePlugins;
            this.cameraService = cameraService;
            this.configurationLocker = configurationLocker;
            this.manualCaches = manualCaches;

            // Only Removed notifications are handled; the removal task is not awaited in the
            // callback, so the subscription returns at once while removal runs on.
            cameraChangedService.CameraCollectionChanged
                .Where(notification => notification.Action == CameraCollectionChangedAction.Removed)
                .Subscribe(notification => RemoveCachesAsync(notification.Cameras).FailOnFaulted());
        }

        public async Task RefreshCachesAsync(Camera camera)
        {
            // The lock is held for the whole logged refresh, during which all plugins refresh this
            // one camera concurrently.
            using (await configurationLocker.LockAsync(camera))
            {
                await Log.Context(
                    async () =>
                    {
                        Log.Info("Start refreshing caches for camera {0}", camera);
                        await Task.WhenAll(cachePlugins.Select(cachePlugin => cachePlugin.RefreshAsync(camera)));
                        Log.Info("Completed refreshing caches for camera {0}", camera);
                    });
            }
        }
        
        public async Task RefreshCachesAsync(IEnumerable<Camera> cameras)
        {
            using (await configurationLocker.LockAsync(cameras))
            {
                await RefreshAsync(cameras);
            }
        }

        public Task ForceRefreshAllAsync(IEnumerable<Camera> cameras)
        {
            return RefreshAllCachesForAsync(cameras);
        }

        /// <summary>
        /// Refreshes every camera the camera service reports for the device.
        /// </summary>
        public Task ForceRefreshAllAsync(Device device)
        {
            return RefreshAllCachesForAsync(cameraService.GetCamerasForDevice(device));
        }

        private async Task RefreshAsync(IEnumerable<Camera> cameras)
        {
            Log.Info("Start refreshing caches for device {0}", string.Join(", ", cameras));
            // Cameras sharing a serial number are grouped so each plugin gets one call per device
            // with all its cameras; for example three cameras on two devices with two plugins give
            // four calls.
            await Task.WhenAll(
                cameras.GroupBy(c => c.SerialNumber)
                .SelectMany((IGrouping<string, Camera> deviceCameras) => cachePlugins.Select(cachePlugin => cachePlugin.RefreshAsync(deviceCameras))));
            Log.Info("Completed refreshing caches for camera {0}", string.Join(", ", cameras));
        }

        private async Task RemoveCachesAsync(IEnumerable<Camera> cameras)
        {
            using (await configurationLocker.LockAsync(cameras))
            {
                // Read once under the lock; a camera still listed here was added again after the
                // removal notification and keeps its caches.
                var currentlyKnownCameras = cameraService.Cameras;

                // Cameras are handled one at a time, each waiting for all plugins to finish before
                // the next starts.
                foreach (var camera in cameras)
                {
                    if (currentlyKnownCameras.Contains(camera))
                    {
                        Log.Debug(
                            "Avoid removing cache for camera that has been added again: {0}",
                            camera);
                    }
                    else
                    {
                        Log.Info(
                            "Start removing caches for camera {0}",
                            camera);

                        // All plugin removals run concurrently and are awaited while the lock is
                        // held; failures surface through the caller's FailOnFaulted.
                        await Task.WhenAll(cachePlugins.Select(cachePlugin => cachePlugin.RemoveAsync(camera)));

                        Log.Info(
                            "Completed removing caches for camera {0}",
                            camera);
                    }
                }
            }
        }

        private async Task RefreshAllCachesForAsync(IEnumerable<Camera> cameras)
        {
            using (await configurationLocker.LockAsync(cameras))
            {
                await Log.Context(
                    async () =>
                        {
                            var cameraText = string.Join(", ", cameras);

                            Log.Info("Start refreshing caches for cameras {0}", cameraText);

                            // Manual caches that are also plugins are taken out of the normal
                            // refresh and only force-refreshed, so none runs twice; for example
                            // plugins A and M with manual cache M give A.RefreshAsync and
                            // M.ForceRefreshAsync. A manual cache that is not a plugin is still
                            // force-refreshed.
                            var cachePluginTasks =
                                cachePlugins.Except(manualCaches.OfType<ICachePlugin>())
                                    .Select(cache => cache.RefreshAsync(cameras));
                            var manualCachePluginTasks = manualCaches.Select(cache => cache.ForceRefreshAsync(cameras));
                            await Task.WhenAll(cachePluginTasks.Concat(manualCachePluginTasks));

                            Log.Info("Completed refreshing caches for cameras {0}", cameraText);
                        });
            }
        }
    }
}
