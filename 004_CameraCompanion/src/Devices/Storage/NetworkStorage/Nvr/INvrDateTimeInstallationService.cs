/*
 * Sets a device's date and time asynchronously, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
	public interface INvrDateTimeInstallationService
	{
		Task SetDateTimeAsync(Device device, CancellationToken ct);
	}
}
