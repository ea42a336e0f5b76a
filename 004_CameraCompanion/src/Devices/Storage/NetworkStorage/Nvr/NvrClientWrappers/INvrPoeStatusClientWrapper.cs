/*
 * Declares a cancellable read that returns a sequence of PortStatus values for an NVR Device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Poe;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrPoeStatusClientWrapper
	{
		Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct);
	}
}
