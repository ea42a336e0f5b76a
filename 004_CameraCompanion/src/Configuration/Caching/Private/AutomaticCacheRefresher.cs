/*
 * Keeps the caches in step with the camera and device collections. Start subscribes to both change
 * streams, and each notification becomes an initialize, refresh or remove call on the camera or
 * device cache service. Device notifications are handled only for serial numbers that the
 * non-camera device setting service knows. Refreshes run through
 * IConfigurationService.ConfigureDeviceAsync, using a token from the removing-cancellation
 * provider for that serial. The handlers do not await their tasks but hand them to FailOnFaulted.
 * No notification is handled until Start has run, and Dispose ends both subscriptions.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Configuration.Caching.Private
{
    [SingleInstance]
    internal class AutomaticCacheRefresher : IAutoStartedPlugin, IDisposable
    {
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        private readonly ICameraCacheService cameraCacheService;
        private readonly IDeviceCacheService deviceCacheService;
        private readonly IConfigurationService configurationService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IRemovingCancellationProvider removingCancellationProvider;

        /// <summary>
        /// Set only by Start and null until then, which is why Dispose uses null-conditional calls.
        /// </summary>
        private IDisposable cameraCollectionChangeSubscription;
        private IDisposable deviceCollectionChangeSubscription;

        public AutomaticCacheRefresher(
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            ICameraCacheService cameraCacheService,
            IDeviceCacheService deviceCacheService,
            IConfigurationService configurationService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IRemovingCancellationProvider removingCancellationProvider
        )
        {
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            this.cameraCacheService = cameraCacheService;
            this.configurationService = configurationService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.removingCancellationProvider = removingCancellationProvider;
            this.deviceCacheService = deviceCacheService;
        }

        public void Dispose()
        {
            cameraCollectionChangeSubscription?.Dispose();
            deviceCollectionChangeSubscription?.Dispose();
        }

        public void Start()
        {
            cameraCollectionChangeSubscription = cameraCollectionChangeNotifier.CameraCollectionChanges.Subscribe(
                CameraCollectionChangeHandler
            );

            // The filter runs for each notification, so a device counts as non-camera only if the
            // setting service knows it when that notification arrives.
            deviceCollectionChangeSubscription = deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(d => IsNonCameraDevice(d.SerialNumber))
                .Subscribe(DeviceCollectionChangeHandler);
        }

        private void CameraCollectionChangeHandler(CameraCollectionChangeNotification notification)
        {
            var cameras = notification.Cameras;

            // Adding only initializes entries, with no device access; Added starts a refresh;
            // Removed clears the caches; any other action falls through and is ignored.
            switch (notification.Action)
            {
                case CameraCollectionChangeAction.Adding:
                {
                    cameraCacheService.Initialize(cameras);
                    break;
                }
                case CameraCollectionChangeAction.Added:
                {
                    // The handler does not wait for the refresh; the returned task is passed to
                    // FailOnFaulted.
                    RefreshCameraCachesAsync(cameras).FailOnFaulted();
                    break;
                }
                case CameraCollectionChangeAction.Removed:
                {
                    cameraCacheService.RemoveAsync(notification.Cameras).FailOnFaulted();
                    break;
                }
            }
        }

        private void DeviceCollectionChangeHandler(DeviceCollectionChangeNotification deviceCollectionChangeNotification)
        {
            string num = deviceCollectionChangeNotification.SerialNumber;
            // Added and Updated start the same refresh, so an updated device has its device caches
            // reloaded just like a new one.
            switch (deviceCollectionChangeNotification.Action)
            {
                    case DeviceCollectionChangeAction.Adding:
                    {
                        deviceCacheService.Initialize(num);
                        break;
                    }
                    case DeviceCollectionChangeAction.Added:
                    {
                        RefreshNonCameraDeviceAsync(num).FailOnFaulted();
                        break;
                    }
                    case DeviceCollectionChangeAction.Updated:
                    {
                        RefreshNonCameraDeviceAsync(num).FailOnFaulted();
                        break;
                    }
                    case DeviceCollectionChangeAction.Removed:
                    {
                        deviceCacheService.RemoveAsync(num).FailOnFaulted();
                        break;
                    }
            }
        }

        private async Task RefreshNonCameraDeviceAsync(string serialNumber)
        {
            // The token source is disposed once ConfigureDeviceAsync completes, so the token
            // covers only this one refresh.
            using (var cts = removingCancellationProvider.Create(serialNumber))
            {
                var token = cts.Token;

                // The refresh is wrapped in a DeviceOperation, with Actions.DoNothing as the other
                // argument, so it runs through the configuration service rather than being called
                // directly.
                await configurationService.ConfigureDeviceAsync(
                    serialNumber,
                    Actions.DoNothing,
                    new DeviceOperation(_ => deviceCacheService.RefreshAsync(serialNumber, token))
                );
            }
        }

        private Task RefreshCameraCachesAsync(System.Collections.Generic.IEnumerable<Cameras.Camera> cameras)
        {
            // Grouping by serial number refreshes each device once: cameras with serials A, A, A
            // and B give two refreshes, and each covers every camera the camera service reports
            // for that device.
            var tasks = cameras
                .GroupBy(c => c.SerialNumber)
                .Select(g => RefreshCameraCachesAsync(g.Key))
                .ToList();

            return Task.WhenAll(tasks);
        }

        private async Task RefreshCameraCachesAsync(string serialNumber)
        {
            using (var cts = removingCancellationProvider.Create(serialNumber))
            {
                var token = cts.Token;

                // Passes true for includeManualCaches, so every Added notification force-refreshes
                // the manually refreshed caches, even for cameras already loaded.
                await configurationService.ConfigureDeviceAsync(
                    serialNumber,
                    Actions.DoNothing,
                    new DeviceOperation(_ => cameraCacheService.RefreshAsync(serialNumber, true, token))
                );
            }
        }

        /// <summary>
        /// Only the presence of a setting entry matters; the device found is discarded.
        /// </summary>
        private bool IsNonCameraDevice(string serialNumber) => nonCameraDeviceSettingService.TryGetDevice(serialNumber, out _);
    }
}
