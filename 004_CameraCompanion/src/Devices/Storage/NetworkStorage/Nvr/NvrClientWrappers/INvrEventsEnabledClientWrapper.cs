/*
 * Declares internal calls that enable or disable events on an NVR Device for the camera with a
 * given serial number.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	internal interface INvrEventsEnabledClientWrapper
	{
		Task DisableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct);
		Task EnableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct);
	}
}
