/*
 * Creates login and device connection info from stored cameras and non-camera devices, plus a
 * try-variant for an internet camera with an address and an optional port.
 */
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IDeviceConnectionFactory
    {
        /// <summary>
        /// The port is nullable, so callers may leave it unset.
        /// </summary>
        LogInConnectionInfo TryCreateLoginConnectionInfo(
            InternetCamera camera,
            string address,
            uint? port
        );
        
        LogInConnectionInfo CreateLoginConnection(Cameras.StoredCamera storedCamera);
        
        LogInConnectionInfo CreateLoginConnection(NonCameraDevices.NonCameraDevice nonCameraDevice);
        
        DeviceConnectionInfo CreateDeviceConnection(Cameras.StoredCamera storedCamera);
        
        DeviceConnectionInfo CreateDeviceConnection(NonCameraDevices.NonCameraDevice nonCameraDevice);
    }
}
