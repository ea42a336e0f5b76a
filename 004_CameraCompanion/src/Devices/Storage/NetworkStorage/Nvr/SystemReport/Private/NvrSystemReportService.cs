/*
 * Writes one text report per NVR into an output directory. CreateSystemReportsAsync makes sure the
 * directory exists, then starts a report task for every device the NVR service lists and waits for
 * all of them, so the reports are fetched concurrently. Each task gets the device's brand info and
 * its server report and saves them under a cleaned-up file name. If either of the two caught
 * exception types is thrown, the task saves the error message instead.
 */
using Axis.Core.Logging;
using Axis.Vapix;

using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.Maintenance;

using Common.FileSystem;

using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.SystemReport.Private
{
    internal class NvrSystemReportService : INvrSystemReportService
    {
        private readonly IServerReportClientWrapper serverReportClientWrapper;

        private readonly IDeviceBrandClient deviceBrandClient;

        private readonly IFileSystemOperations fileSystemOperations;

        private readonly INvrService nvrService;

        public NvrSystemReportService(IServerReportClientWrapper serverReportClientWrapper, IDeviceBrandClient deviceBrandClient, IFileSystemOperations fileSystemOperations, INvrService nvrService)
        {
            this.serverReportClientWrapper = serverReportClientWrapper;
            this.deviceBrandClient = deviceBrandClient;
            this.fileSystemOperations = fileSystemOperations;
            this.nvrService = nvrService;
        }

        public async Task CreateSystemReportsAsync(string outputBaseDirectory, CancellationToken ct)
        {
            Log.Info("Creating system report for NVR devices");

            // A false result ends the run silently, with no reports written.
            if (!fileSystemOperations.CreateDirectoryIfNotExists(outputBaseDirectory))
            {
                return;
            }

            IReadOnlyCollection<Device> devices = nvrService.Devices;
            var tasks = new List<Task>();

            foreach (Device nvr in devices)
            {
                tasks.Add(CreateReportAsync(nvr, outputBaseDirectory, ct));
            }

            // WhenAll waits for every task; an exception not caught in CreateReportAsync faults
            // the combined task once the others have finished.
            await Task.WhenAll(tasks);
        }

        private async Task CreateReportAsync(Device nvr, string outputBaseDirectory, CancellationToken ct)
        {
            try
            {
                // Brand info is fetched first, so if that call fails, no server report is
                // requested and the failure file is written instead.
                DeviceBrandInfo brandInfo = await deviceBrandClient.GetBrandInfoAsync(nvr, ct);
                string report = await serverReportClientWrapper.GenerateServerReportAsync(nvr, ct);

                Log.Info($"Creating system report for NVR {nvr.SerialNumber}.");
                CreateFile(outputBaseDirectory, brandInfo.ProductFullName, nvr.SerialNumber, report);
            }
            catch (WebException webException)
            {
                // Failure files put the serial number first: serial ABC123 gives
                // "ABC123_Failed.txt", which holds the exception message.
                CreateFile(outputBaseDirectory, nvr.SerialNumber, "Failed", webException.Message);
            }
            catch (VapixException vapixException)
            {
                CreateFile(outputBaseDirectory, nvr.SerialNumber, "Failed", vapixException.Message);
            }
        }

        private void CreateFile(string outputBaseDir, string model, string identifier, string report)
        {
            // Example: model "X" and serial "S1" give "X_S1.txt". Invalid characters are removed
            // from the file name only, not from outputBaseDir.
            string fileName = model + "_" + identifier + ".txt";

            fileName = fileSystemOperations.RemoveInvalidCharacters(fileName);
            fileSystemOperations.CreateTextFile(Path.Combine(outputBaseDir, fileName), report);
        }
    }
}
