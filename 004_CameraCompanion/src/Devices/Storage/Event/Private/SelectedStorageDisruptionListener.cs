using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration.Validators;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Metadata.StorageDisruptionEvent;
using CameraCompanion.Recordings.Cache;
using CameraCompanion.Telemetry;

using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;

using Common.Telemetry;

using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Event.Private
{
    [SingleInstance]
    internal class SelectedStorageDisruptionListener : IAutoStartedPlugin, IDisposable
    {
        private static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);

        private readonly ICameraService cameraService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageDisruptionChangedNotifier storageDisruptionChangedNotifier;
        private readonly IValidatorService validatorService;
        private readonly IDelayService delayService;
        private readonly IDeviceRecordingStatusCache deviceRecordingStatusCache;
        private readonly IDiskCache diskCache;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ISiteInformationTracker siteInformationTracker;
        private IDisposable subscription;

        public SelectedStorageDisruptionListener(
            ICameraService cameraService,
            ISelectedStorageService selectedStorageService,
            IStorageDisruptionChangedNotifier storageDisruptionChangedNotifier,
            IValidatorService validatorService,
            IDelayService delayService,
            IDeviceRecordingStatusCache deviceRecordingStatusCache,
            IDiskCache diskCache,
            IConfigurationStatusService configurationStatusService,
            ISiteInformationTracker siteInformationTracker)
        {
            this.cameraService = cameraService;
            this.selectedStorageService = selectedStorageService;
            this.storageDisruptionChangedNotifier = storageDisruptionChangedNotifier;
            this.validatorService = validatorService;
            this.delayService = delayService;
            this.deviceRecordingStatusCache = deviceRecordingStatusCache;
            this.diskCache = diskCache;
            this.configurationStatusService = configurationStatusService;
            this.siteInformationTracker = siteInformationTracker;
        }

        public void Start()
        {
            // Each event is handled fire-and-forget; FailOnFaulted takes care of faults that would
            // otherwise go unobserved.
            subscription = storageDisruptionChangedNotifier.StorageDisruptionEventChanged.Subscribe(e => HandleStorageDisruptionChangedAsync(e).FailOnFaulted());
        }

        public void Dispose()
        {
            subscription?.Dispose();
        }

        /// <summary>
        /// Updates the cached recording status for the device, refreshes disk data when storage
        /// recovers, and revalidates cameras whose selected disk is the disrupted one.
        /// </summary>
        private async Task HandleStorageDisruptionChangedAsync(StorageDisruptionNotification storageDisruptionNotification)
        {
            var cameras = cameraService.GetCamerasForDevice(storageDisruptionNotification.SerialNumber);
            if (!cameras.Any())
            {
                return;
            }

            try
            {
                // The status cache is updated first so validation below sees the new storage
                // state.
                await deviceRecordingStatusCache.UpdateAsync(storageDisruptionNotification);

                // When storage state is back to Ok, the configuration on that device is probably configurable again.
                // However the recorder need a second to update all parameters.
                // So by waiting a bit we will avoid getting  an invalid state from the parameters that is not updated yet,
                // and also we reduce the number of divices we have to perform a new operation on.
                if (storageDisruptionNotification.StorageState == StorageState.Ok)
                {
                    await delayService.WaitAsync(OneSecond);
                    await diskCache.RefreshAsync(cameras, System.Threading.CancellationToken.None);
                }

                foreach (var camera in cameras)
                {
                    var selectedDisk = await selectedStorageService.TryGetSelectedDiskAsync(camera);
                    var configurationStatus = configurationStatusService.TryGetCurrentStatus(camera.Id);

                    // Only cameras recording to the affected disk and currently configurable are
                    // revalidated; others are left alone.
                    if (selectedDisk is object &&
                        selectedDisk.Id == storageDisruptionNotification.DiskId &&
                        configurationStatus?.IsConfigurable == true)
                    {
                        // Error telemetry is sent before validation so it captures the storage
                        // state that caused the error.
                        if (configurationStatus.HasError)
                        {
                            await TrackStorageErrorAsync(camera);
                        }

                        await validatorService.ValidateConfigurationAsync(camera.SerialNumber, camera.Id, false);
                    }
                }
            }
            catch (DeviceDiskException)
            {
                // DeviceDiskExceptions are usually the result of the SD card encryption status changed.
                // This can be a transient scenario where the recorder needs some time to initialize the encryption key.
                // The point is that the storage state of the recorder is now in a limbo without a clear answer about the status of the SD card.
                // In this case we need to force an update for the UI for every connected device.
                // The validation will then determine what's the correct error state to show in the UI based on the information we have available.
                foreach (var camera in cameras)
                {
                    // Forced validation runs for every camera of the device, not only those using
                    // the affected disk.
                    await validatorService.ValidateConfigurationAsync(camera.SerialNumber, camera.Id, validateDevice: true);
                }
            }
            catch (VapixException e)
            {
                var serialNumber = storageDisruptionNotification.SerialNumber;
                // The failure is only logged, so the cameras keep their previous validation state
                // until the next event.
                Log.Warn($"Unable to validate configuration on storage disruption for {serialNumber}. {e}.");
            }
        }

        private async Task TrackStorageErrorAsync(Cameras.Camera camera)
        {
            var storage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            var trackData = TrackData.Create().AddStorageStatus(storage);
            await siteInformationTracker.TrackStorageErrorInformationAsync(camera, trackData);
        }
    }
}
