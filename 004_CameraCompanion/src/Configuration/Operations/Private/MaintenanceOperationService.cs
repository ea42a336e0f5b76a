using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Helpers;
using Axis.UI.Mvvm;
using Axis.UI.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Operations.Private
{
    /// <summary>
    /// Defines a maintenance operation service.
    /// </summary>
    [SingleInstance]
    internal class MaintenanceOperationService : IMaintenanceOperationService
    {
        /// <summary>
        /// Guards ongoingMaintenanceOperations, which can be changed by overlapping maintenance
        /// runs and read when showing the close warning.
        /// </summary>
        private readonly object ongoingMaintenanceOperationsLock = new object();
        /// <summary>
        /// A device is added once per running operation, so two concurrent runs on one device add
        /// it twice; Remove takes out one entry and Distinct hides the duplicate when listing.
        /// </summary>
        private readonly List<Device> ongoingMaintenanceOperations = new List<Device>();

        private readonly ICameraService cameraService;
        private readonly IConfigurationErrorHandler configurationErrorHandler;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IConfigurationService configurationService;
        private readonly IViewService viewService;
        private readonly IRecordingController recordingController;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceOperationService"/> class.
        /// </summary>
        /// <param name="cameraService">Camera service.</param>
        /// <param name="configurationErrorHandler">Configuration error handler.</param>
        /// <param name="connectionStatusService">Connection status service.</param>
        /// <param name="configurationService">Configuration service</param>
        /// <param name="viewService">View service</param>
        /// <param name="recordingController">Recording controller</param>
        /// <param name="refreshDeviceOperation">Refresh device operation</param>
        public MaintenanceOperationService(ICameraService cameraService,
                                           IConfigurationErrorHandler configurationErrorHandler,
                                           IConnectionStatusService connectionStatusService,
                                           IConfigurationService configurationService,
                                           IViewService viewService,
                                           IRecordingController recordingController,
                                           IRefreshDeviceOperation refreshDeviceOperation)
        {
            this.cameraService = cameraService;
            this.configurationErrorHandler = configurationErrorHandler;
            this.connectionStatusService = connectionStatusService;
            this.configurationService = configurationService;
            this.viewService = viewService;
            this.recordingController = recordingController;
            this.refreshDeviceOperation = refreshDeviceOperation;
        }

        /// <summary>
        /// Show a warning dialog with the devices that are having ongoing maintenance operations
        /// </summary>
        /// <returns>True if the dialog was shown.</returns>
        public bool ShowOngoingMaintenanceOperationsDialog()
        {
            // The query is evaluated twice, by Any and by the loop, each time taking a fresh
            // snapshot of the devices under maintenance.
            var cameras = from d in this.GetDevicesUnderMaintenance()
                          from c in this.cameraService.GetCamerasForDevice(d)
                          select c;

            if (!cameras.Any())
            {
                return false;
            }

            // Returning true tells the caller to cancel closing the application while maintenance
            // is running.
            Log.Info($"Showing ongoing maintenance operation dialog. Cancel application close request.");

            StringBuilder messageBuilder = new StringBuilder(Resources.OngoingMaintenanceOperationsDialogMessage + "\n");

            foreach (var camera in cameras)
            {
                messageBuilder.AppendLine(camera.Name);
            }

            this.viewService.ShowMessageBox(messageBuilder.ToString(),
                                            Resources.OngoingMaintenanceOperationsDialogCaption,
                                            System.Windows.MessageBoxButton.OK,
                                            System.Windows.MessageBoxImage.Warning);

            return true;
        }

        /// <summary>
        /// Run maintenance operations e.g. reset to factory default, on a device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="deviceOperationsToExecute">Configuration operations to execute.</param>
        /// <returns>True if the device was successfully configured.</returns>
        public Task<bool> RunMaintenanceOperationsAsync(Device device, params IDeviceOperation[] deviceOperationsToExecute)
        {
            return this.RunMaintenanceOperationsAsync(device, this.configurationErrorHandler.ShowErrorDialog, deviceOperationsToExecute);
        }

        /// <summary>
        /// Run maintenance operations e.g. reset to factory default, on a device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="onConfigurationErrorAction">Action to perform if a configuration error occurs.</param>
        /// <param name="deviceOperationsToExecute">Configuration operations to execute.</param>
        /// <returns>True if the device was successfully configured.</returns>
        public async Task<bool> RunMaintenanceOperationsAsync(Device device, Action<IEnumerable<Camera>> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute)
        {
            // Camera search is paused for the whole run and resumed in the finally block, even on
            // early return or exception.
            HardReferenceTask.SafeFireAndForget(CameraEvent.RaiseCameraSearchPause());

            try
            {
                var camera = this.cameraService.GetCamerasForDevice(device).FirstOrDefault();

                if (camera == null)
                {
                    // If we can't find a camera that is equal to this device we can't do anything
                    Log.Warn($"Unable to find cameras for device: {device}, aborting operation.");

                    // Returns before the device is marked as under maintenance or put in
                    // maintenance mode, so there is nothing to undo.
                    return false;
                }

                var packageResult = false;
                Exception operationErrorResult = null;

                try
                {
                    lock (this.ongoingMaintenanceOperationsLock)
                    {
                        this.ongoingMaintenanceOperations.Add(device);
                    }

                    // Workaround to get everything back after reconfiguring the device.
                    var operationsList = deviceOperationsToExecute.ToList();
                    // Restarting recordings and refreshing the device are appended after the
                    // caller's operations so they run last, once the device has been reconfigured.
                    operationsList.Add(new DeviceOperation(this.StartRecordingsAsync));
                    operationsList.Add(this.refreshDeviceOperation);

                    // Maintenance mode is enabled before configuring, so connection loss during
                    // operations such as factory reset is not treated as a normal disconnect.
                    this.connectionStatusService.EnableMaintenanceMode(device);
                    packageResult = await this.configurationService.ConfigureDeviceAsync(
                        camera,
                        onConfigurationErrorAction,
                        operationsList.ToArray());
                }
                catch (Exception error)
                {
                    operationErrorResult = error;
                }

                // This runs both when configuration returned false and when it threw, so
                // recordings and refresh are attempted in either case; errors here are suppressed
                // with DoNothing.
                if (!packageResult)
                {
                    // Workaround to get everything back after package failed.
                    await this.configurationService.ConfigureDeviceAsync(
                        camera,
                        Actions.DoNothing,
                        new DeviceOperation(this.StartRecordingsAsync),
                        this.refreshDeviceOperation);
                }

                // The final status is Connected only on success, otherwise Aborted; maintenance
                // mode is left before the device is removed from the ongoing list.
                this.connectionStatusService.DisableMaintenanceMode(device, packageResult ? ConnectionStatus.Connected : ConnectionStatus.Aborted);
                lock (this.ongoingMaintenanceOperationsLock)
                {
                    this.ongoingMaintenanceOperations.Remove(device);
                }

                // If any error occured, throw it here to simplify a stack trace.
                // unwrapping of AggregateException is handled on UI commands
                operationErrorResult?.Rethrow();

                return packageResult;
            }
            finally
            {
                HardReferenceTask.SafeFireAndForget(CameraEvent.RaiseCameraSearchResume());
            }
        }

        private IEnumerable<Device> GetDevicesUnderMaintenance()
        {
            lock (this.ongoingMaintenanceOperationsLock)
            {
                // Returns a copy taken under the lock, so callers can enumerate it without holding
                // the lock.
                return this.ongoingMaintenanceOperations.Distinct().ToList();
            }
        }

        private async Task StartRecordingsAsync(Device device)
        {
            try
            {
                // Recording is started only when the controller reports stopped recordings, so
                // recordings that are already running are not started again.
                if (this.recordingController.HasStoppedRecordings(device))
                {
                    await this.recordingController.StartRecordingAsync(device);
                }
            }
            catch (Exception error) when (error.IsNotFatal())
            {
                Log.Warn($"Error starting recordings on connected devices for NVR. {error}.");
            }
        }
    }
}
