/*
 * Updates a camera's stored tunnel link by serial number and asynchronously removes that serial's
 * cached tunnel info.
 */
using CameraCompanion.Devices.DeviceConnection;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
	internal interface IStoredCamerasTunnelUpdater
	{
		void UpdateCameraLink(string serialNumber, TunnelInfo tunnelInfo);
		Task RemoveTunnelInfoFromCacheAsync(string serialNumber);
	}
}
