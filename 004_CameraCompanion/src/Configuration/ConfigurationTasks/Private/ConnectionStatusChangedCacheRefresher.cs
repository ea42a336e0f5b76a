/*
 * Refreshes a device's cached configuration data when its connection recovers. Start subscribes to
 * connection status changes and reacts only when the new status is Ok and the old status was not
 * InMaintenance. Each such change starts HandleConnectionUpdatedAsync without awaiting it. The
 * handler looks up the device's connection info. If the device is reached through a tunnel, it
 * refreshes the tunnel device as well. Every refresh runs through the configuration service's
 * ConfigureDeviceAsync, with a no-op first action and a device operation that refreshes the caches
 * for that serial number.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    [SingleInstance]
    internal class ConnectionStatusChangedCacheRefresher : IAutoStartedPlugin, IDisposable
    {
        private readonly IConnectionStatusService connectionStatusService;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IConfigurationService configurationService;

        public ConnectionStatusChangedCacheRefresher(IConnectionStatusService connectionStatusService,
                                                     ICacheRefreshService cacheRefreshService,
                                                     IDeviceConnectionInfoCache deviceConnectionInfoCache,
                                                     IConfigurationService configurationService)
        {
            this.connectionStatusService = connectionStatusService;
            this.cacheRefreshService = cacheRefreshService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.configurationService = configurationService;
        }

        public void Start()
        {
            // For example, a change from InMaintenance to Ok is ignored, while any other old
            // status followed by Ok triggers a refresh. Changes to any status other than Ok are
            // always ignored.
            connectionStatusService.ConnectionStatusChanged
                                   .Where(connectionStatus => connectionStatus.OldStatus != ConnectionStatus.InMaintenance && connectionStatus.NewStatus == ConnectionStatus.Ok)
                                   .Subscribe(connectionStatus => HandleConnectionUpdatedAsync(connectionStatus).FailOnFaulted());
        }

        public void Dispose()
        {
            //nop
        }

        private async Task HandleConnectionUpdatedAsync(ConnectionStatusChangedNotification connectionStatusChangedNotification)
        {
            string serialNumber = connectionStatusChangedNotification.SerialNumber;
            Log.Info($"Refreshing configuration for device {serialNumber}");

            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(serialNumber);
            // Both refreshes are started before anything is awaited. The tunnel and the device
            // therefore refresh concurrently, and WhenAll completes only when both have finished,
            // surfacing a failure from either.
            var refreshTasks = new System.Collections.Generic.List<Task>();

            if (deviceConnectionInfo.Tunnel != null)
            {
                string tunnelSerialNumber = deviceConnectionInfo.Tunnel.SerialNumber;
                refreshTasks.Add(this.RefreshCacheAsync(tunnelSerialNumber));
            }

            refreshTasks.Add(this.RefreshCacheAsync(serialNumber));

            await Task.WhenAll(refreshTasks);
        }

        private Task RefreshCacheAsync(string serialNumber)
        {
            // Actions.DoNothing fills the first action slot. The cache refresh itself is wrapped
            // in a DeviceOperation that ignores its argument and uses the serial number captured
            // from this method's parameter.
            return configurationService.ConfigureDeviceAsync(serialNumber, Actions.DoNothing, new DeviceOperation(_ => this.cacheRefreshService.RefreshCachesAsync(serialNumber)));
        }
    }
}
