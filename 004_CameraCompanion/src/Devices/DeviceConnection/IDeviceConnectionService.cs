/*
 * Finds connections for a device by serial and yields one task per candidate, so callers can await
 * them separately. Also lists login devices and tries to get a previous connection.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
	public interface IDeviceConnectionService
	{
		IEnumerable<Task<LoginConnectionInfo>> GetConnections(string serialNumber, CancellationToken ct);
		IEnumerable<LoginDevice> GetDevices();
		bool TryGetPreviousDeviceConnection(string serialNumber, out DeviceConnectionInfo connection);
	}
}
