/*
 * Declares a single cancellable asynchronous read of a DiskSmartStatus for a given Device.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Disk;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrDiskSmartStatusClientWrapper
	{
		Task<DiskSmartStatus> GetDiskSmartStatusAsync(Device device, CancellationToken ct);
	}
}
