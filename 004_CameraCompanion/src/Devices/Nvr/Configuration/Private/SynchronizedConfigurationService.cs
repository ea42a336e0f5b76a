/*
 * Coordinates the steps around an NVR configuration change for its connected devices: stopping
 * their recordings, clearing tunnel links from the cache, and waiting for a device to come back
 * online. Recording stops and tunnel removals each run for all given devices at once through
 * Task.WhenAll. No state is kept between calls beyond the injected services, so the methods carry
 * no required call order among themselves.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Firmware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Nvr.Configuration.Private
{
    class SynchronizedConfigurationService : ISynchronizedConfigurationService
    {
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IRecordingController recordingController;
        private readonly IExternalDeviceLinkUpdater externalDeviceLinkUpdater;
        private readonly IStorageChangedMediator storageChangedMediator;
        private readonly ITunnelService tunnelService;

        public SynchronizedConfigurationService(IDeviceInfoCache deviceInfoCache, IRediscoveryService rediscoveryService, IRecordingController recordingController, IExternalDeviceLinkUpdater externalDeviceLinkUpdater, IStorageChangedMediator storageChangedMediator, ITunnelService tunnelService)
        {
            this.deviceInfoCache = deviceInfoCache;
            this.rediscoveryService = rediscoveryService;
            this.recordingController = recordingController;
            this.externalDeviceLinkUpdater = externalDeviceLinkUpdater;
            this.storageChangedMediator = storageChangedMediator;
            this.tunnelService = tunnelService;
        }

        /// <summary>
        /// Non-fatal failures are logged as a warning and swallowed, so a caller can go on with the
        /// configuration even if some devices failed. Task.WhenAll still waits for every stop to
        /// finish before the error surfaces.
        /// </summary>
        public async Task StopRecordingsAsync(IEnumerable<Device> devices)
        {
            devices.RequiresNotNull(nameof(devices));

            try
            {
                Log.Info($"Stopping recordings for {string.Join(",", devices)}.");
                await Task.WhenAll(devices.Select(recordingController.StopRecordingAsync));
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Error stopping recordings on connected devices for NVR. {e}.");
            }
        }

        /// <summary>
        /// Unlike StopRecordingsAsync, errors from any device are not caught here and reach the
        /// caller.
        /// </summary>
        public async Task RemoveTunnelLinksAsync(IEnumerable<Device> affectedDevices)
        {
            affectedDevices.RequiresNotNull(nameof(affectedDevices));

            await Task.WhenAll(affectedDevices.Select(RemoveTunnelInfoAsync));
        }

        public async Task WaitForDeviceConnectionAsync(Device device, ConnectionStatus statusBeforeOperation)
        {
            device.RequiresNotNull(nameof(device));

            // Only a device that was reachable before (Ok, InvalidCredentials or InMaintenance) is
            // waited for. For any other prior status the method returns at once without querying
            // the cache.
            if (statusBeforeOperation != ConnectionStatus.Ok &&
                statusBeforeOperation != ConnectionStatus.InvalidCredentials &&
                statusBeforeOperation != ConnectionStatus.InMaintenance)
            {
                Log.Info($"Wait for {device}" + $" not needed because of previous connection status: {statusBeforeOperation}.");
                return;
            }

            var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(device);
            // The wait uses CancellationToken.None, so it cannot be cancelled from here. The
            // returned status is only logged, not passed back to the caller.
            var newStatus = await rediscoveryService.WaitForDeviceAsync(deviceInfo.ProductType, device, CancellationToken.None);
            Log.Info($"Wait for {device} returned {newStatus}.");
        }

        private async Task RemoveTunnelInfoAsync(Device device)
        {
            // Devices that are not being tunneled are left untouched.
            if (await this.tunnelService.IsTunnelingAsync(device.SerialNumber)) // CC is configuring a tunneled device of which a NVR is a part
            {
                await this.externalDeviceLinkUpdater.RemoveTunnelInfoFromCacheAsync(device.SerialNumber);
                // The cache removal is awaited first, so the notification is raised only after the
                // entry is gone.
                this.storageChangedMediator.OnStorageChanged(device, default); // Let the UI know that the tunnel has changed
            }
        }
    }
}
