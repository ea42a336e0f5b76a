using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// Builds the system report zip (logs, settings, device reports) at the given file name.
    /// </summary>
    internal interface ISystemReportService
    {
        Task<bool> GenerateSystemReportAsync(string fileName, CancellationToken ct, bool openExplorer = true);
    }
}
