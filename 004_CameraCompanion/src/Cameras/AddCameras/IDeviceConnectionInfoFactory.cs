/*
 * Declares how a device connection description is built from a serial number, an address and
 * security mode details.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IDeviceConnectionInfoFactory
    {
        DeviceConnectionInfo Create(string serialNumber, string address, SecurityModeInfo securityModeInfo);
    }
}
