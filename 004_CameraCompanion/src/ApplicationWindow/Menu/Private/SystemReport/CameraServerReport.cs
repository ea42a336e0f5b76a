using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Maintenance;
using Common.FileSystem;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// Asks the camera for its server report and writes it as "&lt;name&gt;_&lt;serial&gt;.txt"; a camera that
    /// cannot give one gets "&lt;serial&gt;_Failed.txt" with the reason, as the recorders' reports do.
    /// </summary>
    internal class CameraServerReport : ICameraServerReport
    {
        private readonly IServerReportClientWrapper serverReportClientWrapper;
        private readonly IFileSystemOperations fileSystemOperations;

        public CameraServerReport(IServerReportClientWrapper serverReportClientWrapper, IFileSystemOperations fileSystemOperations)
        {
            this.serverReportClientWrapper = serverReportClientWrapper;
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task CreateReportAsync(Camera camera, string reportDirectory, CancellationToken ct)
        {
            if (!fileSystemOperations.CreateDirectoryIfNotExists(reportDirectory))
            {
                return;
            }

            try
            {
                string report = await serverReportClientWrapper.GenerateServerReportAsync(camera.Device, ct);
                Log.Info($"Creating system report for camera {camera.SerialNumber}.");
                CreateFile(reportDirectory, camera.Name, camera.SerialNumber, report);
            }
            catch (WebException webException)
            {
                CreateFile(reportDirectory, camera.SerialNumber, "Failed", webException.Message);
            }
            catch (VapixException vapixException)
            {
                CreateFile(reportDirectory, camera.SerialNumber, "Failed", vapixException.Message);
            }
        }

        private void CreateFile(string directory, string first, string second, string report)
        {
            var fileName = fileSystemOperations.RemoveInvalidCharacters(first + "_" + second + ".txt");
            fileSystemOperations.CreateTextFile(Path.Combine(directory, fileName), report);
        }
    }
}
