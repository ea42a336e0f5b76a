using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Maintenance
{
    /// <summary>
    /// Asks a device to build a server report and hands back where it was saved.
    /// </summary>
    internal interface IServerReportClientWrapper
    {
        /// <summary>
        /// Requests the device to create a server report.
        /// </summary>
        /// <remarks>
        /// The first time after bootup, this operation might take about a minute to two.
        /// </remarks>
        /// <param name="device">Target Device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>File path of the generated server report.</returns>
        Task<string> GenerateServerReportAsync(Device device, CancellationToken ct);
    }
}
