/*
 * Holds the in-memory connection status of each monitored serial number and raises an event when a
 * status actually changes. All reads and writes of the dictionary go through one lock, and the
 * event is raised only after the lock is released, so handlers can call back into this class.
 * InMaintenance and InDiscovery act as modes: Update leaves a device in either mode untouched, and
 * only the mode methods move it in or out. Unmonitored serials read as Unknown and are never
 * written.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    [SingleInstance]
    internal class MonitoredDevices : IMonitoredDevices
    {
        private readonly object dictionaryLock = new object();
        /// <summary>
        /// Serial number to its last known status; a serial is monitored exactly when it is a key
        /// here.
        /// </summary>
        private readonly Dictionary<string, ConnectionStatus> monitoredSerialNumberStatuses =
            new Dictionary<string, ConnectionStatus>();

        /// <summary>
        /// Raised with the old and new status only when a stored value really changes.
        /// </summary>
        public event EventHandler<ConnectionStatusChangedNotification> ConnectionStatusChanged;

        public void Add(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber);

            lock (this.dictionaryLock)
            {
                // A repeated Add for an already monitored serial keeps its current status.
                this.AddSerialToMonitorList(serialNumber);
            }
        }

        public void Add(IEnumerable<string> serialNumbers)
        {
            Parameter.RequiresNotNull(serialNumbers);

            // The whole batch is added under one lock, so no reader sees it half added.
            lock (this.dictionaryLock)
            {
                foreach (var number in serialNumbers)
                {
                    this.AddSerialToMonitorList(number);
                }
            }
        }

        public void Update(string serialNumber, ConnectionStatus newConnectionStatus)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            ConnectionStatus oldConnectionStatus;
            bool updated;
            lock (this.dictionaryLock)
            {
                // Returns false for an unmonitored serial and for one in maintenance, so neither
                // is ever written by Update.
                if (!this.TryGetConnectionStatus(serialNumber, out oldConnectionStatus))
                {
                    return;
                }

                // Discovery mode is not filtered by TryGetConnectionStatus, so it is checked here
                // as well.
                if (oldConnectionStatus.IsInMaintenanceOrDiscovery())
                {
                    return;
                }

                // The read above and this write are made under one lock, and the event is raised
                // after it is released.
                updated = this.UpdateConnectionStatus(serialNumber, oldConnectionStatus, newConnectionStatus);
            }

            if (updated)
            {
                // A write that stores the same value, such as Ok to Ok, raises nothing.
                this.RaiseConnectionStatusChanged(serialNumber, oldConnectionStatus, newConnectionStatus);
            }
        }

        public void Remove(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            lock (this.dictionaryLock)
            {
                // Removing an unmonitored serial is a silent no-op; afterwards the serial reads as
                // Unknown again.
                if (this.monitoredSerialNumberStatuses.Remove(serialNumber))
                {
                    Log.Info("No longer monitoring {0}", serialNumber);
                }
            }
        }

        public ConnectionStatus GetConnectionStatus(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber);

            lock (this.dictionaryLock)
            {
                return this.IsMonitored(serialNumber)
                    ? this.monitoredSerialNumberStatuses[serialNumber]
                    : ConnectionStatus.Unknown;
            }
        }

        public IReadOnlyList<string> GetMonitoredSerials()
        {
            lock (this.dictionaryLock)
            {
                // A copied list is returned so callers can enumerate it without holding the lock
                // while devices are added or removed.
                return this.monitoredSerialNumberStatuses.Keys.ToList().AsReadOnly();
            }
        }

        public void EnableMaintenanceMode(string serialNumber)
        {
            // Maintenance can only be entered from a normal status; a device in discovery or
            // already in maintenance is left as is.
            this.ChangeMode(serialNumber, ConnectionStatus.InMaintenance,
                dev => !this.IsInMaintenanceMode(dev) && !this.IsInDiscoveryMode(dev));
        }

        public void DisableMaintenanceMode(string serialNumber, ConnectionStatus newStatus)
        {
            // Takes effect only if the device is in maintenance; newStatus becomes its stored
            // status.
            this.ChangeMode(serialNumber, newStatus, this.IsInMaintenanceMode);
        }

        public void EnableDiscoveryMode(string serialNumber)
        {
            this.ChangeMode(serialNumber, ConnectionStatus.InDiscovery,
                dev => !this.IsInMaintenanceMode(dev) && !this.IsInDiscoveryMode(serialNumber));
        }

        public void DisableDiscoveryMode(string serialNumber, ConnectionStatus newConnectionStatus)
        {
            // Leaves discovery without any condition, so the given status is written for any
            // monitored device whatever its current mode.
            this.ChangeMode(serialNumber, newConnectionStatus, d => true);
        }

        private void ChangeMode(
            string serialNumber,
            ConnectionStatus newConnectionStatus,
            Func<string, bool> shouldUpdateConditionFunc)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            ConnectionStatus oldConnectionStatus;
            var updated = false;
            lock (this.dictionaryLock)
            {
                // The predicate is evaluated inside the lock, so the mode test and the write
                // cannot be split by another thread.
                if (this.monitoredSerialNumberStatuses.TryGetValue(serialNumber, out oldConnectionStatus) &&
                    shouldUpdateConditionFunc.Invoke(serialNumber))
                {
                    updated = this.UpdateConnectionStatus(serialNumber, oldConnectionStatus, newConnectionStatus);
                }
            }

            // The event is raised outside the lock, so a handler that calls GetConnectionStatus
            // does not hold the lock while it runs.
            if (updated)
            {
                this.RaiseConnectionStatusChanged(serialNumber, oldConnectionStatus, newConnectionStatus);
            }
        }

        private void AddSerialToMonitorList(string serialNumber)
        {
            if (!this.IsMonitored(serialNumber))
            {
                Log.Info("Monitoring {0}", serialNumber);
                // New serials start as Unknown until a check stores a real result.
                this.monitoredSerialNumberStatuses[serialNumber] = ConnectionStatus.Unknown;
            }
        }

        private bool UpdateConnectionStatus(
            string serialNumber,
            ConnectionStatus oldConnectionStatus,
            ConnectionStatus newConnectionStatus)
        {
            // Only a real change is logged and written, and the return value decides whether
            // callers raise the event.
            if (ConnectionStatusHasChanged(oldConnectionStatus, newConnectionStatus))
            {
                LogConnectionStatusChanged(serialNumber, newConnectionStatus, oldConnectionStatus);
                this.UpdateCachedValue(serialNumber, newConnectionStatus);
                return true;
            }

            return false;
        }

        private static bool ConnectionStatusHasChanged(ConnectionStatus oldConnectionStatus,
            ConnectionStatus newConnectionStatus)
        {
            return !oldConnectionStatus.Equals(newConnectionStatus);
        }

        private bool TryGetConnectionStatus(string serialNumber, out ConnectionStatus connectionStatus)
        {
            // C# lock is re-entrant for the same thread, so calling this from inside Update's lock
            // does not deadlock.
            lock (this.dictionaryLock)
            {
                if (!this.IsMonitored(serialNumber))
                {
                    connectionStatus = ConnectionStatus.Unknown;
                    return false;
                }

                if (this.IsInMaintenanceMode(serialNumber))
                {
                    connectionStatus = ConnectionStatus.InMaintenance;
                    return false;
                }

                connectionStatus = this.monitoredSerialNumberStatuses[serialNumber];
                return true;
            }
        }

        private void UpdateCachedValue(string serialNumber, ConnectionStatus newConnectionStatus)
        {
            lock (this.dictionaryLock)
            {
                // Also re-enters the lock that its callers already hold.
                this.monitoredSerialNumberStatuses[serialNumber] = newConnectionStatus;
            }
        }

        private bool IsMonitored(string serialNumber)
        {
            return this.monitoredSerialNumberStatuses.ContainsKey(serialNumber);
        }

        private bool IsInMaintenanceMode(string serialNumber)
        {
            return this.IsMonitored(serialNumber) && this.monitoredSerialNumberStatuses[serialNumber] ==
                ConnectionStatus.InMaintenance;
        }

        private bool IsInDiscoveryMode(string serialNumber)
        {
            return this.IsMonitored(serialNumber) && this.monitoredSerialNumberStatuses[serialNumber] ==
                ConnectionStatus.InDiscovery;
        }

        /// <summary>
        /// The second argument is the old status and the third the new one, matching the
        /// notification constructor.
        /// </summary>
        private void RaiseConnectionStatusChanged(
            string serialNumber,
            ConnectionStatus connectionStatus,
            ConnectionStatus newConnectionStatus)
        {
            this.ConnectionStatusChanged?.Invoke(this,
                new ConnectionStatusChangedNotification(serialNumber, connectionStatus, newConnectionStatus));
        }

        /// <summary>
        /// Takes the new status before the old one but logs them as old -&gt; new.
        /// </summary>
        private static void LogConnectionStatusChanged(string serialNumber, ConnectionStatus newConnectionStatus, ConnectionStatus connectionStatus)
        {
            Log.Info("Connection status changed on {0}: {1} -> {2}", serialNumber, connectionStatus, newConnectionStatus);
        }
    }
}
