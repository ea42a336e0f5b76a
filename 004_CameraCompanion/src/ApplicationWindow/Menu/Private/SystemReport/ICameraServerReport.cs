using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// Writes one camera's server report into the system report's camera directory.
    /// </summary>
    internal interface ICameraServerReport
    {
        Task CreateReportAsync(Camera camera, string reportDirectory, CancellationToken ct);
    }
}
