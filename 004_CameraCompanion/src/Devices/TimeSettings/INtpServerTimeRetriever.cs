using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// Asks an NTP server for the current time, for setting the clock of a device being installed.
    /// </summary>
    internal interface INtpServerTimeRetriever
    {
        /// <summary>
        /// The server's time as local time, or null when the server does not answer in time.
        /// </summary>
        Task<DateTime?> TryGetNtpTimeAsync(string ntpServer, CancellationToken ct = default);
    }
}
