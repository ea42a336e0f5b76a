using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.SystemReport
{
    /// <summary>
    /// Writes the server report of every recorder of the site into a directory of the system report.
    /// </summary>
    internal interface INvrSystemReportService
    {
        Task CreateSystemReportsAsync(string outputBaseDirectory, CancellationToken ct);
    }
}
