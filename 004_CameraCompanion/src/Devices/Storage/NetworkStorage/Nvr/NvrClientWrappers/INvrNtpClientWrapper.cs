/*
 * Declares cancellable calls to read and set the NTP server address configured on an NVR Device.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrNtpClientWrapper
	{
		Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);
		Task<string> GetNtpServerAsync(Device device, CancellationToken ct);
	}
}
