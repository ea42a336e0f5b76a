/*
 * Converts the app's camera and device models into VAPIX objects: cameras, devices and video
 * sources. The synchronous overloads take explicit connection info, or an address with credentials
 * and a security mode. The asynchronous ones start from app models such as Camera, Device,
 * InstallCamera, WizardCamera or PtzDevice. Some overloads take the multiple-port and
 * multiple-view flags explicitly.
 */
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LiveView.MechanicalPtz;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Cameras
{
    public interface IToVapixDeviceConverter
    {
        Task<VapixCamera> ToVapixCameraAsync(InstallCamera source);
        Task<VapixCamera> ToVapixCameraAsync(Camera source);
        Task<VapixCamera> ToVapixCameraAsync(Camera source, bool isMultiplePortDevice, bool isMultipleViewDevice);
        VapixDevice ToVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials);
        VapixDevice ToVapixDevice(string address, NetworkCredential credentials, SecurityModeInfo securityMode);
        Task<VapixDevice> ToVapixDeviceAsync(Camera source);
        Task<VapixDevice> ToVapixDeviceAsync(Device source);
        Task<VapixDevice> ToVapixDeviceAsync(InstallCamera source);
        VapixVideoSource ToVapixVideoSource(ConnectionInfo connectionInfo, NetworkCredential credentials, uint videoSourceIndex);
        Task<VapixVideoSource> ToVapixVideoSourceAsync(Device source, uint videoSourceIndex);
        Task<VapixVideoSource> ToVapixVideoSourceAsync(Camera source);
        Task<VapixVideoSource> ToVapixVideoSourceAsync(WizardCamera source);
        Task<VapixVideoSource> ToVapixVideoSourceAsync(PtzDevice source);
        /// <summary>
        /// Unlike the other Camera overloads, this one is synchronous and connects through
        /// connection info and credentials passed separately, both named with an rvp prefix.
        /// </summary>
        VapixVideoSource ToVapixVideoSource(Camera source, ConnectionInfo rvpConnectionInfo, NetworkCredential rvpCredentials);
        /// <summary>
        /// Takes a Device plus a source index and both device flags, matching the three-argument
        /// Camera overload.
        /// </summary>
        Task<VapixCamera> ToVapixCameraAsync(Device device, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);
    }
}
