/*
 * Refreshes the caches for one camera by handing it to the cache refresh service with true as the
 * second argument; the returned task completes when that refresh does.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Refresh.Private
{
    internal class RefreshCameraOperation : IRefreshCameraOperation
    {
        private readonly ICacheRefreshService cacheRefreshService;

        public RefreshCameraOperation(ICacheRefreshService cacheRefreshService)
        {
            this.cacheRefreshService = cacheRefreshService;
        }

        public string Description => string.Empty;

        public Task RunAsync(Camera camera)
        {
            return cacheRefreshService.RefreshCachesAsync(camera, true);
        }
    }
}
