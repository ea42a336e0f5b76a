/*
 * Refreshes caches on demand for one serial number or one camera. Each call uses a cancellation
 * token from the removing-cancellation provider, and the token source is disposed when the method
 * returns. The serial-number overload runs the device cache and camera cache refreshes
 * concurrently and completes when both are done; the camera overload refreshes only the camera
 * caches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.CollectionChanges;

namespace CameraCompanion.Configuration.Caching.Private
{
    [SingleInstance]
    internal class CacheRefreshService : ICacheRefreshService
    {
        private readonly IDeviceCacheService deviceCacheService;
        private readonly ICameraCacheService cameraCacheService;
        private readonly IRemovingCancellationProvider removingCancellationProvider;

        public CacheRefreshService(
            IDeviceCacheService deviceCacheService,
            ICameraCacheService cameraCacheService,
            IRemovingCancellationProvider removingCancellationProvider)
        {
            this.deviceCacheService = deviceCacheService;
            this.cameraCacheService = cameraCacheService;
            this.removingCancellationProvider = removingCancellationProvider;
        }

        public async Task RefreshCachesAsync(string serialNumber, bool includeManualCaches = false)
        {
            Log.Info($"Cache refresh for {serialNumber}. IncludeManualCaches={includeManualCaches}.");
            // The serial number keys the cancellation token here, whereas the camera overload keys
            // it by camera.Id.
            using var cts = removingCancellationProvider.Create(serialNumber);

            await Task.WhenAll(
                new List<Task>
                {
                    deviceCacheService.RefreshAsync(serialNumber, cts.Token),
                    cameraCacheService.RefreshAsync(serialNumber, includeManualCaches, cts.Token),
                }
            );
        }

        public async Task RefreshCachesAsync(Camera camera, bool includeManualCaches = false)
        {
            Log.Info($"Cache refresh for {camera}. IncludeManualCaches={includeManualCaches}.");
            using var cts = removingCancellationProvider.Create(camera.Id);

            // When includeManualCaches is true, the camera cache service force-refreshes manually
            // refreshed caches instead of letting them skip cameras that are already loaded.
            await cameraCacheService.RefreshAsync(new[] { camera }, includeManualCaches, cts.Token);
        }
    }
}
