/*
 * Asks a device to generate a server report and returns the report as a string.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.VapixWrappers
{
    internal interface IServerReportClientWrapper
    {
        Task<string> GenerateServerReportAsync(Device device, CancellationToken ct);
    }
}
