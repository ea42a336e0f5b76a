using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
	/// <summary>
	/// Service for accessing the ntp configuration of a camera.
	/// </summary>
	internal interface INtpConfigurationService
	{
		/// <summary>
		/// Gets the ntp settings from the device.
		/// </summary>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>Ntp settings from the device.</returns>
		Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct);

		/// <summary>
		/// Sets the central ntp server on the device.
		/// </summary>
		/// <param name="ntpServerAddress">Address of the ntp server.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>OK if successful otherwise a fault.</returns>
		Task<NtpOperationResult> SetNtpServerAsync(string ntpServerAddress, CancellationToken ct);
	}
}
