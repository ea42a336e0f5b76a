using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Handles starting and stopping the ACAP
    /// </summary>
    public interface IAcapStartStopService
    {
        /// <summary>
        /// Start the ACAP
        /// </summary>
        /// <param name="device"><see cref="Device"/> to start the ACAP on</param>
        /// <returns>The status of the started ACAP</returns>
        Task<AcapStatus> StartAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Stop the ACAP
        /// </summary>
        /// <param name="device">The <see cref="Device"/> the ACAP is installed on</param>
        /// <returns>The status of the stopped ACAP</returns>
        Task<AcapStatus> StopAsync(Device device, CancellationToken ct);
    }
}
