/*
 * Wraps a serial number, address, security mode and IPv6 address in a LoginConnectionInfo, passing
 * null for both the device's tunnel and the tunnel connection.
 */
namespace CameraCompanion.Cameras.AddCameras.Private
{
    using Devices.DeviceConnection;

    using SecurityMode;

    internal class LoginConnectionInfoFactory : ILoginConnectionInfoFactory
    {
        public LoginConnectionInfo Create(
            string serialNumber,
            string address,
            SecurityModeInfo securityModeInfo,
            string ipv6Address)
        {
            return new LoginConnectionInfo(new DeviceConnectionInfo(serialNumber, address, securityModeInfo, ipv6Address, null), null);
        }
    }
}
