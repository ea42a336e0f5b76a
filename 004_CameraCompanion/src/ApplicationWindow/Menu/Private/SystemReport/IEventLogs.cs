using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal interface IEventLogs
    {
        Task BackupEventLogsAsync(string outputPath, CancellationToken ct);
    }
}
