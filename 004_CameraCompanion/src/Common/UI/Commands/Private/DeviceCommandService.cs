/*
 * Works out whether device commands may run for the currently selected device, and asks for
 * commands to be re-evaluated when that answer may have changed. The constructor subscribes to
 * connection-status and configuration-status changes, both filtered to the selected serial number,
 * and to every selection change. Each event runs the registered action and then invalidates
 * requery. CanExecute reads the selection and fetches its cameras. With no cameras it checks the
 * connection and the device's configuration status; otherwise it checks the connection and each
 * camera's status. Callers shape the answer through RegisterPredicates and RegisterAction, and
 * Dispose ends the three subscriptions.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;

namespace CameraCompanion.Common.UI.Commands.Private
{
    internal class DeviceCommandService : IDeviceCommandService, IDisposable
    {
        private readonly IDeviceSelectionService deviceSelectionService;
        private readonly ICameraService cameraService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly ICommandManagerService commandManagerService;

        private readonly IDisposable connectionStatusSubscription;
        private readonly IDisposable configurationStatusSubscription;
        private readonly IDisposable deviceSelectionSubscription;

        /// <summary>
        /// Stays null until RegisterAction is called; RunExecuteAction skips it while null.
        /// </summary>
        private Action onCanExecute;

        public DeviceCommandService(IDeviceSelectionService deviceSelectionService,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IConnectionStatusService connectionStatusService,
            IDeviceSelectionNotifier deviceSelectionNotifier,
            ICommandManagerService commandManagerService)
        {
            this.deviceSelectionService = deviceSelectionService;
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.connectionStatusService = connectionStatusService;
            this.commandManagerService = commandManagerService;

            // Notifications about devices other than the selected one are dropped, so they never
            // trigger a requery.
            connectionStatusSubscription = connectionStatusService.ConnectionStatusChanged
                .Where(IsSelectedSerialNumber)
                .Subscribe(_ => RunExecuteAction());

            configurationStatusSubscription = configurationStatusService.DeviceStatusChanged
                .Where(IsSelectedSerialNumber)
                .Subscribe(_ => RunExecuteAction());

            // Selection changes are not filtered, because a new selection changes which device
            // CanExecute checks.
            deviceSelectionSubscription = deviceSelectionNotifier.DeviceSelectionChange
                .Subscribe(_ => RunExecuteAction());
        }

        /// <summary>
        /// With these defaults every status is accepted and no connection status counts as invalid,
        /// so until RegisterPredicates is called CanExecute is true whenever a device is selected.
        /// </summary>
        Predicate<DeviceStatusNotification> deviceStatusPredicate = _ => true;
        Predicate<CameraConfigurationStatusNotification> cameraStatusPredicate = _ => true;
        Predicate<ConnectionStatus> invalidConnectionStatusPredicate = _ => false;

        public bool CanExecute()
        {
            return Log.Context(() =>
            {
                string selectedSerialNumber;
                // With no selected device, commands are always disabled.
                if (deviceSelectionService.TryGet(out selectedSerialNumber))
                {
                    var result = CanExecute(selectedSerialNumber);
                    Log.Debug($"CanExecute for {selectedSerialNumber}: {result}");
                    return result;
                }

                Log.Debug($"No device selected.");
                return false;
            });
        }
        
        /// <summary>
        /// Replaces all three predicates together. deviceStatus is used only for devices without
        /// cameras and cameraStatus only for devices with cameras; invalidConnectionStatus returns
        /// true to block execution.
        /// </summary>
        public void RegisterPredicates(Predicate<DeviceStatusNotification> deviceStatus, 
            Predicate<CameraConfigurationStatusNotification> cameraStatus,
            Predicate<ConnectionStatus> invalidConnectionStatus)
        {
            deviceStatusPredicate = deviceStatus;
            cameraStatusPredicate = cameraStatus;
            invalidConnectionStatusPredicate = invalidConnectionStatus;
        }

        /// <summary>
        /// Keeps a single action; a later call replaces the earlier one.
        /// </summary>
        public void RegisterAction(Action action) => onCanExecute = action;

        public void Dispose()
        {
            connectionStatusSubscription?.Dispose();
            configurationStatusSubscription?.Dispose();
            deviceSelectionSubscription?.Dispose();
        }

        private void RunExecuteAction()
        {
            // The action runs before the requery is suggested, so whatever it updates is already
            // in place when commands are re-evaluated.
            onCanExecute?.Invoke();
            commandManagerService.InvalidateRequerySuggested();
        }

        private bool CanExecute(string selectedSerialNumber)
        {
            var cameras = cameraService.GetCamerasForDevice(selectedSerialNumber);

            // The camera list decides which rule applies: the device's own status when it has no
            // cameras, otherwise the status of every camera.
            if (!cameras.Any())
            {
                return CanExecuteForDevice(selectedSerialNumber);
            }

            return CanExecuteForCameras(selectedSerialNumber, cameras);
        }

        private bool CanExecuteForDevice(string selectedSerialNumber)
        {
            if (!IsConnectionStatusValid(selectedSerialNumber))
            {
                return false;
            }

            var hasStatus = configurationStatusService.TryGetCurrentStatus(selectedSerialNumber, out var status);
            // A missing status counts as executable. For example, a device with no stored status
            // returns true even if deviceStatusPredicate would reject every status.
            var canExecuteResult = !hasStatus || deviceStatusPredicate(status);

            Log.Debug(string.Format(CultureInfo.InvariantCulture, "CanExecute: {0} with device status for {1}. {2}.",
                canExecuteResult, selectedSerialNumber, hasStatus ? status.ToString() : "No status available"));

            return canExecuteResult;
        }

        private bool CanExecuteForCameras(string selectedSerialNumber, IReadOnlyCollection<Camera> cameras)
        {
            if (!IsConnectionStatusValid(selectedSerialNumber))
            {
                return false;
            }

            foreach (var camera in cameras)
            {
                // A camera with no current status (null) is skipped, so a device whose cameras
                // have no statuses yields true.
                var cameraStatus = configurationStatusService.TryGetCurrentStatus(camera.Id);

                if (cameraStatus != null)
                {
                    var canExecuteResult = cameraStatusPredicate(cameraStatus);
                    Log.Debug($"CanExecute: {canExecuteResult} for camera {selectedSerialNumber} with status {cameraStatus}.");

                    if (!canExecuteResult)
                    {
                        // The first camera whose status is rejected ends the loop, and the whole
                        // device is refused.
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsConnectionStatusValid(string selectedSerialNumber)
        {
            var status = connectionStatusService.GetStatus(selectedSerialNumber);

            // The predicate names invalid statuses, so true here means blocked.
            if (invalidConnectionStatusPredicate(status))
            {
                Log.Debug($"Invalid connection status for {selectedSerialNumber}.");

                return false;
            }

            return true;
        }

        private bool IsSelectedSerialNumber(ConnectionStatusChangedNotification notification)
        {
            // Returns false when nothing is selected, so status events arriving then are ignored,
            // although selection changes still trigger a requery.
            return deviceSelectionService.TryGet(out var serialNumber) &&
                serialNumber == notification.SerialNumber;
        }

        /// <summary>
        /// Applies the same selected-device check as the overload above, for configuration-status
        /// notifications.
        /// </summary>
        private bool IsSelectedSerialNumber(DeviceStatusNotification notification)
        {
            return deviceSelectionService.TryGet(out var serialNumber) &&
                serialNumber == notification.SerialNumber;
        }
    }
}
