/*
 * Keeps a table of monitored devices mapped to their last known ConnectionStatus and raises
 * ConnectionStatusChanged when an entry actually changes. Every read and write of the dictionary
 * happens under dictionaryLock, and Update and the mode changes raise the event only after
 * releasing it, so handlers run outside the lock. Newly added devices start as Ok. Update ignores
 * devices that are unmonitored or in maintenance or discovery, while the mode methods move entries
 * into and out of InMaintenance and InDiscovery. A password change from IChangePasswordService is
 * copied into the credentials of every monitored device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.Devices.DeviceConnection.Private.Monitoring
{
    [SingleInstance]
    internal class MonitoredDevices : IMonitoredDevices
    {
        /// <summary>
        /// Guards monitoredDeviceStatuses; the private helpers take it again while callers already
        /// hold it, which works because C# locks are reentrant on the same thread.
        /// </summary>
        private readonly object dictionaryLock = new object();
        /// <summary>
        /// A missing key means the device is not monitored; which devices count as duplicates
        /// depends on Device's equality.
        /// </summary>
        private readonly Dictionary<Device, ConnectionStatus> monitoredDeviceStatuses = new Dictionary<Device, ConnectionStatus>();

        /// <summary>
        /// Subscribes to password changes so that monitored devices pick up the new password.
        /// </summary>
        public MonitoredDevices(IChangePasswordService changePasswordService)
        {
            changePasswordService.PasswordChanged += HandlePasswordChanged;
        }

        public event EventHandler<ConnectionStatusChangedNotification> ConnectionStatusChanged;

        /// <summary>
        /// Adding a device that is already monitored keeps its current status, so re-adding never
        /// resets InMaintenance or InDiscovery back to Ok.
        /// </summary>
        public void Add(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            lock (dictionaryLock)
            {
                AddDeviceToMonitorList(device);
            }
        }

        /// <summary>
        /// The whole batch is added under one lock acquisition; a null element is not checked here
        /// and throws from the dictionary lookup.
        /// </summary>
        public void Add(IEnumerable<Device> devices)
        {
            Parameter.RequiresNotNull(devices, nameof(devices));
            lock (dictionaryLock)
            {
                foreach (var device in devices)
                {
                    AddDeviceToMonitorList(device);
                }
            }
        }

        /// <summary>
        /// Example: a device cached as Ok and updated with Ok changes nothing and raises nothing;
        /// updated with any other status, it stores the new value and raises one event from Ok to
        /// that status.
        /// </summary>
        public void Update(Device device, ConnectionStatus newConnectionStatus)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            ConnectionStatus cachedValue;
            bool connectionStatusHasChanged;
            lock (dictionaryLock)
            {
                // Updates for unmonitored devices are dropped without logging.
                if (!TryGetConnectionStatus(device, out cachedValue))
                    return;

                // The mode methods own these statuses, so routine check results cannot overwrite
                // InMaintenance or InDiscovery.
                if (cachedValue.IsInMaintenanceOrDiscovery())
                    return;

                // The status is read and written under one lock acquisition, and the event is
                // raised after the lock is released.
                connectionStatusHasChanged = UpdateConnectionStatus(device, cachedValue, newConnectionStatus);
            }

            if (connectionStatusHasChanged)
                RaiseConnectionStatusChanged(device, cachedValue, newConnectionStatus);
        }

        /// <summary>
        /// Removing a device that is not monitored does nothing and logs nothing.
        /// </summary>
        public void Remove(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            lock (dictionaryLock)
            {
                if (monitoredDeviceStatuses.Remove(device))
                {
                    Log.Info("No longer monitoring {0}", device);
                }
            }
        }

        /// <summary>
        /// Unmonitored devices report Unknown instead of throwing, so the result does not
        /// distinguish them from monitored devices whose status is Unknown.
        /// </summary>
        public ConnectionStatus GetConnectionStatus(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            lock (dictionaryLock)
            {
                return IsMonitored(device) ? monitoredDeviceStatuses[device] : ConnectionStatus.Unknown;
            }
        }

        public IReadOnlyList<Device> GetMonitoredDevices()
        {
            lock (dictionaryLock)
            {
                // Returns a copy of the keys taken under the lock, so callers can enumerate it
                // while devices are added or removed.
                return monitoredDeviceStatuses.Keys.ToList().AsReadOnly();
            }
        }

        public void EnableMaintenanceMode(Device device)
        {
            // Ignored while the device is in discovery; any other status, including Unknown,
            // becomes InMaintenance and raises an event.
            ChangeMode(device, ConnectionStatus.InMaintenance, dev => !IsInDiscoveryMode(dev));
        }

        /// <summary>
        /// Applies only while the device is InMaintenance; it writes Unknown directly and, unlike
        /// the other mode changes, raises no ConnectionStatusChanged event.
        /// </summary>
        public void DisableMaintenanceMode(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            lock (dictionaryLock)
            {
                if (IsInMaintenanceMode(device))
                {
                    Log.Info($"Maintenance mode disabled for device: {device}");
                    monitoredDeviceStatuses[device] = ConnectionStatus.Unknown;
                }
            }
        }

        public void EnableDiscoveryMode(Device device)
        {
            // Ignored while the device is in maintenance.
            ChangeMode(device, ConnectionStatus.InDiscovery, dev => !IsInMaintenanceMode(dev));
        }

        /// <summary>
        /// Applies only while the device is InDiscovery, and the caller chooses the status it
        /// leaves with: passing Ok stores Ok and raises InDiscovery -&gt; Ok.
        /// </summary>
        public void DisableDiscoveryMode(Device device, ConnectionStatus newConnectionStatus)
        {
            ChangeMode(device, newConnectionStatus, IsInDiscoveryMode);
        }

        /// <summary>
        /// The condition, the read of the old status and the write all happen under one lock
        /// acquisition, so no other update can slip between them; the event then reports the old
        /// status read inside the lock.
        /// </summary>
        private void ChangeMode(Device device, ConnectionStatus newConnectionStatus, Func<Device, bool> shouldUpdateConditionFunc)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            ConnectionStatus oldConnectionStatus;
            bool connectionStatusHasChanged = false;
            lock (dictionaryLock)
            {
                if (monitoredDeviceStatuses.TryGetValue(device, out oldConnectionStatus))
                {
                    if (shouldUpdateConditionFunc(device))
                        connectionStatusHasChanged = UpdateConnectionStatus(device, oldConnectionStatus, newConnectionStatus);
                }
            }

            if (connectionStatusHasChanged)
                RaiseConnectionStatusChanged(device, oldConnectionStatus, newConnectionStatus);
        }

        /// <summary>
        /// Caller must hold dictionaryLock.
        /// </summary>
        private void AddDeviceToMonitorList(Device device)
        {
            if (!IsMonitored(device))
            {
                Log.Info("Monitoring {0}", device);
                monitoredDeviceStatuses[device] = ConnectionStatus.Ok;
            }
        }

        /// <summary>
        /// Logs and stores only on a real change; the return value tells the caller whether to
        /// raise the event.
        /// </summary>
        private bool UpdateConnectionStatus(Device device, ConnectionStatus oldConnectionStatus, ConnectionStatus newConnectionStatus)
        {
            var isChanged = ConnectionStatusHasChanged(oldConnectionStatus, newConnectionStatus);
            if (isChanged)
            {
                LogConnectionStatusChanged(device, newConnectionStatus, oldConnectionStatus);
                UpdateCachedValue(device, newConnectionStatus);
                return true;
            }
            return false;
        }

        private static bool ConnectionStatusHasChanged(ConnectionStatus oldConnectionStatus, ConnectionStatus newConnectionStatus)
        {
            return !oldConnectionStatus.Equals(newConnectionStatus);
        }

        /// <summary>
        /// Returns false with Unknown for unmonitored devices and false with InMaintenance for
        /// devices in maintenance; any other stored status is returned with true.
        /// </summary>
        private bool TryGetConnectionStatus(Device device, out ConnectionStatus connectionStatus)
        {
            lock (dictionaryLock)
            {
                if (!IsMonitored(device))
                {
                    connectionStatus = ConnectionStatus.Unknown;
                    return false;
                }
                if (IsInMaintenanceMode(device))
                {
                    connectionStatus = ConnectionStatus.InMaintenance;
                    return false;
                }

                connectionStatus = monitoredDeviceStatuses[device];
            }
            return true;
        }

        /// <summary>
        /// Writes the new password into the Credentials of every device monitored at the time of
        /// the change.
        /// </summary>
        private void HandlePasswordChanged(object sender, PasswordChangedEventArgs e)
        {
            lock (dictionaryLock)
            {
                foreach (var device in monitoredDeviceStatuses.Keys)
                {
                    device.Credentials.Password = e.NewPassword;
                }
            }
        }

        /// <summary>
        /// Callers already hold the lock; the reentrant lock makes this second acquisition succeed.
        /// </summary>
        private void UpdateCachedValue(Device device, ConnectionStatus newConnectionStatus)
        {
            lock (dictionaryLock)
            {
                monitoredDeviceStatuses[device] = newConnectionStatus;
            }
        }

        /// <summary>
        /// Caller must hold dictionaryLock, as must the two mode checks below.
        /// </summary>
        private bool IsMonitored(Device device)
        {
            return monitoredDeviceStatuses.ContainsKey(device);
        }

        private bool IsInMaintenanceMode(Device device)
        {
            return IsMonitored(device) && monitoredDeviceStatuses[device] == ConnectionStatus.InMaintenance;
        }

        private bool IsInDiscoveryMode(Device device)
        {
            return IsMonitored(device) && monitoredDeviceStatuses[device] == ConnectionStatus.InDiscovery;
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        private void RaiseConnectionStatusChanged(Device device, ConnectionStatus connectionStatus, ConnectionStatus newConnectionStatus)
        {
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedNotification(device, connectionStatus, newConnectionStatus));
        }

        /// <summary>
        /// The new status is the second parameter but is printed last, so the log line reads old
        /// -&gt; new.
        /// </summary>
        private static void LogConnectionStatusChanged(Device device, ConnectionStatus newConnectionStatus, ConnectionStatus connectionStatus)
        {
            Log.Info("Connection status changed on {0}: {1} -> {2}", device, connectionStatus, newConnectionStatus);
        }
    }
}
