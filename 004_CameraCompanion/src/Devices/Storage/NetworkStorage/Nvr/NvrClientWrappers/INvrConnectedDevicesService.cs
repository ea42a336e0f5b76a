/*
 * Asynchronously returns, as a read-only collection, the NVR-located devices reported for the
 * given device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrConnectedDevicesService
	{
		Task<IReadOnlyCollection<NvrLocatedDevice>> GetConnectedDevicesAsync(Device device, CancellationToken ct);
	}
}
