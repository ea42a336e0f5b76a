using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ntp
{
    /// <summary>
    /// NVR NTP client wrapper.
    /// </summary>
    public interface INvrNtpClientWrapper
    {
        /// <summary>
        /// Sets NTP server.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ntpAddress">NTP server address.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct);


        /// <summary>
        /// Gets NTP server.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task<string> GetNtpServerAsync(Device device, CancellationToken ct);

    }
}
