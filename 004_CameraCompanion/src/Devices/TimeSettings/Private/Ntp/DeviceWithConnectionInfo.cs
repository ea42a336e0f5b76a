using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// A device together with its connection info, looked up once so the tunnel and direct filters
    /// read the same data.
    /// </summary>
    internal class DeviceWithConnectionInfo
    {
        public DeviceWithConnectionInfo(Device device, DeviceConnectionInfo connectionInfo)
        {
            Device = device;
            ConnectionInfo = connectionInfo;
        }

        public Device Device { get; }

        public DeviceConnectionInfo ConnectionInfo { get; }
    }
}
