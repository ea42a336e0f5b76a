/*
 * After an address change, finds a device again by serial number and records where it can now be
 * reached. Discovery waits up to twenty seconds. On success, the new IPv4 address is written into
 * the camera list settings and the connection cache entry is replaced with both discovered
 * addresses. A site sync is then started without being awaited. Returns true when the device is
 * found; otherwise it returns false and leaves stored addresses unchanged.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Sites.InternetSites;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Service
{
    internal class UpdateDeviceAddressService : IUpdateDeviceAddressService
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDiscoveryService discoveryService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        /// <summary>
        /// Upper bound on the discovery search; if it elapses without a match, UpdateAsync returns
        /// false.
        /// </summary>
        private readonly TimeSpan discoveryTimeout = TimeSpan.FromSeconds(20);

        public UpdateDeviceAddressService(ICameraListSettingService cameraListSettingService,
                                          IDeviceConnectionInfoCache deviceConnectionInfoCache,
                                          IDiscoveryService discoveryService,
                                          IInternetSiteSyncService internetSiteSyncService)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.discoveryService = discoveryService;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        public async Task<bool> UpdateAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            var discoveredDevice = await discoveryService.TryFindDeviceAsync(serialNumber, CancellationToken.None, discoveryTimeout);
            if (discoveredDevice != null)
            {
                var ipAddress = discoveredDevice.Ipv4Address;
                Log.Warn($"Updating {serialNumber} with new IPv4 address {ipAddress}.");
                cameraListSettingService.UpdateCameraAddress(serialNumber, ipAddress);
                var info = (await deviceConnectionInfoCache.GetAsync(serialNumber))
                    .With(ipv4Address: discoveredDevice.Ipv4Address, ipv6Address: discoveredDevice.Ipv6Address);
                // Written back so later connections use the discovered addresses instead of the
                // cached ones from before the change.
                deviceConnectionInfoCache.AddOrUpdate(info);
                // Not awaited, so UpdateAsync returns true before the sync finishes.
                internetSiteSyncService.SynchronizeCurrentSiteAsync(true, CancellationToken.None).FailOnFaulted();
                return true;
            }
            else
            {
                Log.Warn($"Unable to find device after IP change.");
                return false;
            }
        }
    }
}
