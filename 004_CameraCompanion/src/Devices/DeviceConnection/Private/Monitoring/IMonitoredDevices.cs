/*
 * Contract for a registry of monitored devices and their connection statuses: devices are added,
 * updated, removed and queried, can be moved into and out of maintenance and discovery modes, and
 * status changes are reported through ConnectionStatusChanged.
 */
using System.Collections.Generic;

namespace CameraCompanion.Devices.DeviceConnection.Private.Monitoring
{
    internal interface IMonitoredDevices
    {
        event System.EventHandler<ConnectionStatusChangedNotification> ConnectionStatusChanged;

        void Add(Device device);
        void Add(IEnumerable<Device> devices);
        void Update(Device device, ConnectionStatus newConnectionStatus);
        void Remove(Device device);
        ConnectionStatus GetConnectionStatus(Device device);
        IReadOnlyList<Device> GetMonitoredDevices();
        void EnableMaintenanceMode(Device device);
        void DisableMaintenanceMode(Device device);
        void EnableDiscoveryMode(Device device);
        void DisableDiscoveryMode(Device device, ConnectionStatus newConnectionStatus);
    }
}
