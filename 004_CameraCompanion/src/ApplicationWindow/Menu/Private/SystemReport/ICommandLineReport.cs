using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal interface ICommandLineReport
    {
        Task CreateReportAsync(string reportName, string command, string arguments, string filePath, CancellationToken ct);
    }
}
