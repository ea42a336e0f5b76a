/*
 * Declares a service that takes device connection details in bulk and answers connection lookups
 * by serial number.
 */
using System.Collections.Generic;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectionInfoService
    {
        void UpdateConnectionInfo(IEnumerable<DeviceConnectionInfo> deviceConnections);
        ConnectionInfo GetConnectionInfo(string serialNumber);
    }
}
