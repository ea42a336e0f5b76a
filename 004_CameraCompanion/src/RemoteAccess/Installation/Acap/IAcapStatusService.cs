using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Handles getting the status of an ACAP
    /// </summary>
    public interface IAcapStatusService
    {
        /// <summary>
        /// Get the status of the ACAP installed on a <see cref="Device"/>
        /// </summary>
        /// <param name="device">The <see cref="Device"/> the ACAP is installed on.</param>
        /// <returns>The ACAP status</returns>
        Task<AcapStatus> GetStatusAsync(Device device, CancellationToken ct);
    }
}
