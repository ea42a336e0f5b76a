/*
 * Reads NTP settings and sets either the default or a custom server address, with each setter
 * returning an NtpOperationResult. Unlike IDeviceNtpService, no call takes a device.
 */
using Axis.Logging;
using Axis.Vapix;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
	internal interface INtpService
	{
		Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct);
		Task<NtpOperationResult> SetDefaultNtpServerAsync(CancellationToken ct);
		Task<NtpOperationResult> SetCustomNtpServerAsync(string address, CancellationToken ct);
	}
}
