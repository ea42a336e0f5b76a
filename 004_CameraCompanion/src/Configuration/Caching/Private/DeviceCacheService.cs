/*
 * Fans each device-level cache operation for a serial number out to every registered device cache
 * plugin. Refresh and remove run all plugins at the same time and complete when all of them have
 * finished. Initialize calls the plugins one by one, in the order the injected sequence yields
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Configuration.Caching.Private
{
    [SingleInstance]
    internal class DeviceCacheService : IDeviceCacheService
    {
        private readonly IEnumerable<IDeviceCachePlugin> deviceCachePlugins;

        public DeviceCacheService(IEnumerable<IDeviceCachePlugin> deviceCachePlugins)
        {
            this.deviceCachePlugins = deviceCachePlugins;
        }

        public Task RefreshAsync(string serialNumber, CancellationToken ct)
        {
            // The serial number is checked before anything is logged or any plugin is started.
            RequiresNotNullOrWhiteSpace(serialNumber);
            Log.Info($"Cache refresh for {serialNumber}.");
            // Task.WhenAll starts every plugin's refresh together, and the returned task faults if
            // any plugin's refresh faults.
            return Task.WhenAll(deviceCachePlugins.Select(c => c.RefreshAsync(serialNumber, ct)));
        }

        public void Initialize(string serialNumber)
        {
            Log.Info($"Initializing caches for {serialNumber}.");
            // Runs synchronously: each plugin's Initialize finishes before the next one is called.
            foreach (var deviceCachePlugin in deviceCachePlugins)
            {
                deviceCachePlugin.Initialize(serialNumber);
            }
        }

        public Task RemoveAsync(string serialNumber)
        {
            // Like refresh, all plugins are removed at the same time and the returned task waits
            // for all of them.
            return Task.WhenAll(deviceCachePlugins.Select(dcp => dcp.RemoveAsync(serialNumber)));
        }
    }
}
