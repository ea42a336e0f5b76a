/*
 * Runs a caller's device operations on one serial number in maintenance mode, always followed by a
 * step that restarts stopped recordings and then the injected refresh operation. The actual run
 * goes through the configuration service. While it runs, the serial number is registered with the
 * ongoing-blocking-operations service. If the run does not succeed, the finally block runs the
 * restart and refresh steps again without showing errors. Maintenance mode is switched off only
 * when no other blocking operation is still registered for that serial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using JetBrains.Annotations;
using Axis.Core.Contracts.Private;
using Axis.Core.Logging;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Refresh;

namespace CameraCompanion.Configuration.Operations.Private
{
    internal class BlockingConfigurationOperationService : IBlockingConfigurationOperationService
    {
        [NotNull]
        private readonly IConnectionStatusService connectionStatusService;

        [NotNull]
        private readonly IConfigurationErrorHandler configurationErrorHandler;

        [NotNull]
        private readonly IConfigurationService configurationService;

        [NotNull]
        private readonly IRecordingController recordingController;

        [NotNull]
        private readonly IRefreshDeviceOperation refreshDeviceOperation;

        [NotNull]
        private readonly IOngoingBlockingOperationsService ongoingBlockingOperationsService;

        public BlockingConfigurationOperationService([NotNull] IConfigurationErrorHandler configurationErrorHandler,
                                                     [NotNull] IConnectionStatusService connectionStatusService,
                                                     [NotNull] IConfigurationService configurationService,
                                                     [NotNull] IRecordingController recordingController,
                                                     [NotNull] IRefreshDeviceOperation refreshDeviceOperation,
                                                     [NotNull] IOngoingBlockingOperationsService ongoingBlockingOperationsService)
        {
            this.connectionStatusService = connectionStatusService;
            this.configurationErrorHandler = configurationErrorHandler;
            this.configurationService = configurationService;
            this.recordingController = recordingController;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.ongoingBlockingOperationsService = ongoingBlockingOperationsService;
        }

        /// <summary>
        /// Uses the error handler's dialog as the error action for callers that don't supply their
        /// own.
        /// </summary>
        public Task<bool> RunMaintenanceOperationsAsync(string serialNumber, params IDeviceOperation[] deviceOperationsToExecute)
        {
            return RunMaintenanceOperationsAsync(serialNumber, configurationErrorHandler.ShowErrorDialog, deviceOperationsToExecute);
        }

        public async Task<bool> RunMaintenanceOperationsAsync(string serialNumber, Action<Device> onConfigurationErrorAction,
                                                              params IDeviceOperation[] deviceOperationsToExecute)
        {
            // Validation happens before the try block, so a bad serial number throws before
            // anything is registered or any cleanup runs.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            bool operationSuccessful = false;

            try
            {
                // Registration happens inside the try, so the finally block always removes it,
                // including when configuration throws.
                ongoingBlockingOperationsService.Add(serialNumber);

                // ToList gives a new list, so the steps appended below never touch the caller's
                // params array.
                var deviceOperations = deviceOperationsToExecute.ToList();
                // The caller's steps run first, then the recording restart, then the refresh, so
                // recordings are only restarted once the caller's steps have finished.
                deviceOperations.Add(new DeviceOperation(StartRecordingsAsync, ""));
                deviceOperations.Add(refreshDeviceOperation);

                connectionStatusService.EnableMaintenanceMode(serialNumber);

                // The ToArray is needed because ConfigureDeviceAsync takes a params array.
                operationSuccessful = await configurationService.ConfigureDeviceAsync(serialNumber, onConfigurationErrorAction,
                                                                                      deviceOperations.ToArray());
            }
            finally
            {
                // operationSuccessful is still false if ConfigureDeviceAsync threw, so exceptions
                // also lead to this recovery pass.
                if (!operationSuccessful)
                {
                    IDeviceOperation[] operations =
                    {
                        new DeviceOperation(StartRecordingsAsync, ""),
                        refreshDeviceOperation
                    };
                    // Actions.DoNothing keeps the recovery pass from reporting its own errors.
                    await configurationService.ConfigureDeviceAsync(serialNumber, Actions.DoNothing, operations);
                }

                ongoingBlockingOperationsService.Remove(serialNumber);

                // Another blocking operation may have registered this serial while this one ran;
                // in that case it still needs maintenance mode, so it stays on.
                if (!ongoingBlockingOperationsService.HasOngoingOperation(serialNumber))
                {
                    // A failed run leaves the status as Unknown rather than Ok, because the device
                    // state after a failure is not known.
                    connectionStatusService.DisableMaintenanceMode(serialNumber,
                                                                   operationSuccessful ? ConnectionStatus.Ok : ConnectionStatus.Unknown);
                }
                else
                {
                    Log.Info($"Another maintenance operation in queue. Not disabling maintenance mode.");
                }
            }

            return operationSuccessful;
        }

        /// <summary>
        /// Only starts recordings when the controller reports stopped ones for this serial.
        /// Non-fatal exceptions are logged and swallowed, so a failed restart doesn't fail the
        /// whole operation batch.
        /// </summary>
        private async Task StartRecordingsAsync(Device device)
        {
            try
            {
                if (recordingController.HasStoppedRecordings(device.SerialNumber))
                {
                    await recordingController.StartRecordingAsync(device);
                }
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Error starting recordings on connected devices for NVR. {e}.");
            }
        }
    }
}
