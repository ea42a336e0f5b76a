using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using System.Collections.Generic;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    /// <summary>
    /// Holds info about the established connection to a device.
    /// </summary>
    [SingleInstance]
    internal class ConnectionInfoService : IConnectionInfoService
    {
        private readonly IDictionary<string, ConnectionInfo> connectionInfos;

        public ConnectionInfoService()
        {
            connectionInfos = new Dictionary<string, ConnectionInfo>();
        }

        /// <summary>
        /// Entries are keyed by serial number and overwritten; old devices are never removed.
        /// </summary>
        public void UpdateConnectionInfo(IEnumerable<DeviceConnectionInfo> deviceConnections)
        {
            foreach (var connection in deviceConnections)
            {
                connectionInfos[connection.SerialNumber] = connection;
            }
        }
        
        /// <summary>
        /// Returns null and logs a warning when the serial number is unknown.
        /// </summary>
        public ConnectionInfo GetConnectionInfo(string serialNumber)
        {
            if (!connectionInfos.TryGetValue(serialNumber, out ConnectionInfo connectionInfo))
            {
                Log.Warn("Connection for camera with serial number {0} not found.", serialNumber);
            }
            return connectionInfo;
        }
    }
}
