using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal interface IDxDiagReport
    {
        Task CreateReportAsync(string filePath, CancellationToken ct);
    }
}
