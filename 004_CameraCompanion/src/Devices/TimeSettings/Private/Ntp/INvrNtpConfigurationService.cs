/*
 * Sets an NTP server address on a given NVR device, returning an operation result, and reads NTP
 * settings as a sequence of device configs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal interface INvrNtpConfigurationService
    {
	    Task<NtpOperationResult> SetNtpServerAsync(Device nvrDevice, string ntpAddress, CancellationToken ct);
	    
	    Task<IEnumerable<DeviceNtpConfig>> GetNtpSettingsAsync(CancellationToken ct);
    }
}
