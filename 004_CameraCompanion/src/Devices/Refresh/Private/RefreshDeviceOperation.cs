/*
 * Refreshes one device's caches by serial number through the cache refresh service, passing true
 * as the second argument, and returns that task unchanged.
 */
using System.Threading.Tasks;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Refresh.Private
{
    internal class RefreshDeviceOperation : IRefreshDeviceOperation
    {
        private readonly ICacheRefreshService cacheRefreshService;

        public RefreshDeviceOperation(ICacheRefreshService cacheRefreshService)
        {
            this.cacheRefreshService = cacheRefreshService;
        }

        public string Description => string.Empty;

        public Task RunAsync(Device device)
        {
            return cacheRefreshService.RefreshCachesAsync(device.SerialNumber, true);
        }
    }
}
