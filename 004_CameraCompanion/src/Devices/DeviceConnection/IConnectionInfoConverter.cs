/*
 * Converts between connection descriptions: a discovered device to a login connection, a serial
 * number to a remote connection, a login device to remote login info, and login info to
 * ConnectionInfo.
 */
using CameraCompanion.Devices.Discovery;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectionInfoConverter
    {
        DeviceConnectionInfo ToDeviceConnectionForLogin(
            DiscoveredDevice device,
            IExternalDeviceInfo externalDeviceInfo);

        DeviceConnectionInfo ConvertToRemote(
            string deviceSerialNumber,
            IExternalDeviceInfo externalDeviceInfo = null);

        LogInConnectionInfo ConvertToRemoteLogin(LogInDevice logInDevice);

        ConnectionInfo ToConnectionInfo(LogInConnectionInfo loginConnectionInfo);
    }
}
