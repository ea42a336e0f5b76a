using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp
{
	/// <summary>
	/// Reads and writes the NTP server setting of a recorder.
	/// </summary>
	internal interface INvrNtpService
	{
		/// <summary>
		/// Sets the NTP server on an nvr device.
		/// </summary>
		/// <param name="device">The device to configure.</param>
		/// <param name="ntpAddress">Address to the NTP server.</param>
		/// <param name="ct">An optional cancellation token.</param>
		Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);

		/// <summary>
		/// Gets the ntp configuration for an nvr.
		/// </summary>
		/// <param name="device">The device to get the ntp configuration for.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>The ntp configuration.</returns>
		Task<NvrNtpConfig> GetNtpConfigurationAsync(Device device, CancellationToken ct);
	}
}
