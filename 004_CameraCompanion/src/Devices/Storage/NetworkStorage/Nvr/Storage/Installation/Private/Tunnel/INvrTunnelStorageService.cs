/*
 * Creates or updates a tunnel device on an NVR for a camera serial with a password. Unlike
 * INvrStorageService, the caller gives no address, port or full credentials.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
	internal interface INvrTunnelStorageService
	{
		Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string serial, string password, CancellationToken ct);
		Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string serial, string password, CancellationToken ct);
	}
}
