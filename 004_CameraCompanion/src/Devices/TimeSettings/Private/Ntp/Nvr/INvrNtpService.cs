using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp.Nvr
{
    /// <summary>
    /// The members of <see cref="NvrNtpService"/> that its callers use: the NTP server of a recorder.
    /// </summary>
    internal interface INvrNtpService
    {
        Task<bool> SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);

        Task<DeviceNtpConfig> GetNtpConfigurationAsync(Device device, CancellationToken ct);
    }
}
