/*
 * Maps a NorraRia device record onto the app's login and stored-camera models, using fixed Axis
 * ports 80 and 443 and HTTPS policy.
 */
using System;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites.Models;


namespace CameraCompanion.NorraRia.Devices
{
    public static class ConnectInfoConverter
    {
        private const uint DefaultVideoSourceIndex = 0;

        private const SecurityModePolicies NorraRiaSecurityModePolicy = SecurityModePolicies.Https;
        private const uint AxisHttpsConnectPort = 443;
        private const uint AxisHttpConnectPort = 80;

        public static LogInConnectionInfo ToLoginConnectionInfo(NorraRiaDeviceInfo info)
        {
            // The connection carries both ports, while the policy selects HTTPS for NorraRia
            // devices.
            ConnectionInfo connectionInfo = new ConnectionInfo(info.Address, new SecurityModeInfo(AxisHttpConnectPort, AxisHttpsConnectPort, NorraRiaSecurityModePolicy));
            DeviceConnectionInfo deviceConnectionInfo = new DeviceConnectionInfo(info.SerialNumber, connectionInfo);
            return new LogInConnectionInfo(deviceConnectionInfo, LogInApi.CameraParametersCgi);
        }

        public static StoredCamera ToStoredCamera(NorraRiaDeviceInfo info)
        {
            // Guid.Parse throws if info.Id is not a GUID string. The video source index is always
            // 0.
            return new StoredCamera(new CameraId(Guid.Parse(info.Id)), info.Name, info.Address, AxisHttpConnectPort, new HttpsConfiguration(AxisHttpsConnectPort, true), info.SerialNumber, DefaultVideoSourceIndex);
        }
    }
}
