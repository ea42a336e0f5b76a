/*
 * Declares one factory that turns a device's serial number, address, security mode and IPv6
 * address into a LoginConnectionInfo.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
	internal interface ILoginConnectionInfoFactory
	{
		LoginConnectionInfo Create(string serialNumber, string address, SecurityModeInfo securityModeInfo, string ipv6Address);
	}
}
