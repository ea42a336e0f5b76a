/*
 * Sets and reads the NTP server address configured on an NVR, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.NtpNoAuth;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrNtpService
	{
		Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);
		Task<string> GetNtpServerAsync(Device device, CancellationToken ct);
	}
}
