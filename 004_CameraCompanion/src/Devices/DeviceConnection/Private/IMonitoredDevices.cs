using System;
using System.Collections.Generic;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    /// <summary>
    /// Serial-number based table of monitored devices (extracted from MonitoredDevices).
    /// </summary>
    internal interface IMonitoredDevices
    {
        event EventHandler<ConnectionStatusChangedNotification> ConnectionStatusChanged;

        void Add(string serialNumber);
        void Add(IEnumerable<string> serialNumbers);
        void Update(string serialNumber, ConnectionStatus newConnectionStatus);
        void Remove(string serialNumber);
        ConnectionStatus GetConnectionStatus(string serialNumber);
        IReadOnlyList<string> GetMonitoredSerials();
        void EnableMaintenanceMode(string serialNumber);
        void DisableMaintenanceMode(string serialNumber, ConnectionStatus newStatus);
        void EnableDiscoveryMode(string serialNumber);
        void DisableDiscoveryMode(string serialNumber, ConnectionStatus newConnectionStatus);
    }
}
