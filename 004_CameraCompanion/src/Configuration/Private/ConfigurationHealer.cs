/*
 * Retries recordings that failed to start once their device reconnects. Start subscribes to
 * connection-status changes and keeps only those whose new status is Ok. For each one, the handler
 * checks that the device has failed recording starts and known cameras. It then runs a device
 * configuration whose operation retries those recordings, and on success it starts a device
 * refresh. Dispose ends the subscription and does nothing if Start was never called.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Refresh;

namespace CameraCompanion.Configuration.Private
{
    [SingleInstance]
    internal class ConfigurationHealer : IAutoStartedPlugin
    {
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IConfigurationService configurationService;
        private readonly ICameraService cameraService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IRecordingController recordingController;
        private IDisposable subscription;

        public ConfigurationHealer(IConnectionStatusService connectionStatusService,
            IConfigurationService configurationService,
            IRecordingController recordingController,
            ICameraService cameraService,
            IRefreshDeviceOperation refreshDeviceOperation)
        {
            this.connectionStatusService = connectionStatusService;
            this.configurationService = configurationService;
            this.recordingController = recordingController;
            this.cameraService = cameraService;
            this.refreshDeviceOperation = refreshDeviceOperation;
        }

        public void Start()
        {
            Log.Info($"Starting configuration healer.");
            subscription = connectionStatusService.ConnectionStatusChanged
                .Where(s => s.NewStatus == ConnectionStatus.Ok)
                .Subscribe(status => ConnectionStatusChangedHandlerAsync(status).FailOnFaulted());
        }

        public void Dispose()
        {
            subscription?.Dispose();
        }

        private async Task ConnectionStatusChangedHandlerAsync(ConnectionStatusChangedNotification connectionStatusChangedNotification)
        {
            var serialNumber = connectionStatusChangedNotification.SerialNumber;

            // Only devices with a failed recording start are handled. Any other reconnect returns
            // here.
            if (!recordingController.HasFailedStartRecording(serialNumber))
            {
                return;
            }

            // If no cameras exist for this serial number, there is nothing to retry, so the
            // operation is abandoned with a warning.
            if (!cameraService.GetCamerasForDevice(serialNumber).Any())
            {
                Log.Warn("Unable to find cameras for device: " + serialNumber + ", aborting repair recordings operation.");
                return;
            }

            // The first action passed does nothing; the retry itself runs as the DeviceOperation,
            // which has an empty description. A true result leads to the refresh below.
            if (await configurationService.ConfigureDeviceAsync(serialNumber, Actions.DoNothing<Devices.Device>,
                new DeviceOperation(TryStartFailedRecordingsAsync, "")))
            {
                // The refresh is started but not awaited, so the handler returns before the
                // refresh finishes.
                configurationService.ConfigureDeviceAsync(serialNumber, refreshDeviceOperation).FailOnFaulted();
                return;
            }

            // This is reached only when the configuration call returned false.
            Log.Warn("Starting recordings failed for device {0}", serialNumber);
        }

        private async Task TryStartFailedRecordingsAsync(Devices.Device device)
        {
            Log.Info("Starting failed recordings for device {0}", device);
            await recordingController.TryRunFailedStartRecordingAsync(device);
            Log.Info("Starting failed recordings done for device {0}", device);
        }
    }
}
