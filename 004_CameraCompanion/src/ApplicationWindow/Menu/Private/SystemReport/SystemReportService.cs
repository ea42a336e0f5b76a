/*
 * Builds one zip system report from several diagnostic sources. A unique folder under the temp
 * path gets one subfolder per source: DxDiag, Services, IpConfig, EventLogs, CameraLogs and
 * StorageLogs. Those sources run in parallel, and a configuration sheet is written after all of
 * them finish. The zip holds application data, user settings and that temp tree. The temp folder
 * is then deleted and Explorer may be opened on the result. Cancellation removes the temp folder
 * and any zip already written, then rethrows. IO failures while zipping make the method return
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.SystemReport;
using CameraCompanion.Sites.ConfigurationSheet;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal class SystemReportService : ISystemReportService
    {
        /// <summary>
        /// Prefix of the temporary report folder's name.
        /// </summary>
        private const string Acc = "ACC_";

        private readonly ICameraService cameraService;
        private readonly IApplicationDataPath applicationDataPath;
        private readonly ICurrentUserApplicationDataPath currentUserApplicationDataPath;
        /// <summary>
        /// A factory rather than a single writer, so each report gets a fresh writer with no
        /// entries left from an earlier run.
        /// </summary>
        private readonly Func<IZipArchiveWriter> zipArchiveWriterProvider;
        private readonly IDxDiagReport dxDiagReport;
        private readonly ICommandLineReport commandLineReport;
        private readonly ICameraServerReport cameraServerReport;
        private readonly IEventLogs eventLogs;
        private readonly IExplorer explorer;
        private readonly IConfigurationSheetService configurationSheetService;
        private readonly INvrSystemReportService nvrSystemReportService;

        public SystemReportService(
            ICameraService cameraService, 
            IApplicationDataPath applicationDataPath,
            ICurrentUserApplicationDataPath currentUserApplicationDataPath,
            Func<IZipArchiveWriter> zipArchiveWriterProvider, 
            IDxDiagReport dxDiagReport, 
            ICommandLineReport commandLineReport,
            ICameraServerReport cameraServerReport,
            IEventLogs eventLogs, 
            IExplorer explorer,
            IConfigurationSheetService configurationSheetService,
            INvrSystemReportService nvrSystemReportService)
        {
            this.cameraService = cameraService;
            this.applicationDataPath = applicationDataPath;
            this.currentUserApplicationDataPath = currentUserApplicationDataPath;
            this.zipArchiveWriterProvider = zipArchiveWriterProvider;
            this.dxDiagReport = dxDiagReport;
            this.commandLineReport = commandLineReport;
            this.cameraServerReport = cameraServerReport;
            this.eventLogs = eventLogs;
            this.explorer = explorer;
            this.configurationSheetService = configurationSheetService;
            this.nvrSystemReportService = nvrSystemReportService;
        }

        public async Task<bool> GenerateSystemReportAsync(string fileName, CancellationToken ct, bool openExplorer = true)
        {
            Parameter.RequiresNotNull(fileName, "systemReportFileName");

            Log.Info($"Generating system report: {fileName}");

            // The folder is e.g. "<temp>\ACC_" followed by a new GUID, unique per call so
            // concurrent or repeated reports never share files.
            var temporaryReportsDirectory = Path.Combine(Path.GetTempPath(), Acc + Guid.NewGuid());
            try
            {
                // Each helper is called here, so every sub-report starts at once and runs
                // concurrently with the others.
                var tasks = new List<Task>
                {
                    CreateDxDiagReportAsync(temporaryReportsDirectory, ct),
                    CreateServicesReportAsync(temporaryReportsDirectory, ct),
                    CreateIpConfigReportAsync(temporaryReportsDirectory, ct),
                    CreateEventLogReportsAsync(temporaryReportsDirectory, ct)
                };

                // Enumerating the lazy camera query in AddRange is what starts one report task per
                // distinct camera.
                tasks.AddRange(CreateCameraReportsTasks(temporaryReportsDirectory, ct));
                tasks.Add(CreateNvrReportsAsync(temporaryReportsDirectory, ct));

                // If any task fails or is canceled, awaiting WhenAll rethrows. A cancellation
                // lands in the catch below.
                await Task.WhenAll(tasks);
                // Runs only after every parallel report has finished. It writes
                // ConfigurationSheet.pdf at the root of the temp folder.
                await CreateConfigurationSheetAsync(temporaryReportsDirectory, ct);

                var zipResult = await ZipAsync(fileName, temporaryReportsDirectory, ct);

                // Checked after zipping so that a cancel arriving during the zip still deletes the
                // finished archive through CleanupWhenCanceled.
                ct.ThrowIfCancellationRequested();
                Cleanup(temporaryReportsDirectory);

                // Explorer is opened only when the zip was written and the caller asked for it;
                // the return value still reports a failed zip.
                if (zipResult && openExplorer)
                {
                    await explorer.OpenAndSelectAsync(fileName);
                    Log.Info("Generating system report is done");
                }

                return zipResult;
            }
            catch (OperationCanceledException)
            {
                Log.Info("Generate system report canceled");
                // Removes both the temp folder and the output file, if it exists, before
                // rethrowing the cancellation to the caller.
                CleanupWhenCanceled(temporaryReportsDirectory, fileName);
                throw;
            }
        }

        private Task CreateNvrReportsAsync(string temporaryReportsDirectory, CancellationToken ct)
        {
            var reportDirectory = Path.Combine(temporaryReportsDirectory, "StorageLogs");

            return  nvrSystemReportService.CreateSystemReportsAsync(reportDirectory, ct);
        }

        private Task CreateDxDiagReportAsync(string temporaryReportsDir, CancellationToken ct)
        {
            var filePath = Path.Combine(temporaryReportsDir, "DxDiag", "dxDiag.txt");
            return dxDiagReport.CreateReportAsync(filePath, ct);
        }

        private Task CreateServicesReportAsync(string temporaryReportsDir, CancellationToken ct)
        {
            var filePath = Path.Combine(temporaryReportsDir, "Services", "Services.txt");
            return commandLineReport.CreateReportAsync("Services Report", "sc.exe", "query", filePath, ct);
        }

        private Task CreateIpConfigReportAsync(string temporaryReportsDir, CancellationToken ct)
        {
            var filePath = Path.Combine(temporaryReportsDir, "IpConfig", "IpConfig.txt");
            return commandLineReport.CreateReportAsync("IpConfig Report", "ipconfig.exe", "/all", filePath, ct);
        }

        private Task CreateEventLogReportsAsync(string temporaryReportsDir, CancellationToken ct)
        {
            var outputPath = Path.Combine(temporaryReportsDir, "EventLogs");
            return eventLogs.BackupEventLogsAsync(outputPath, ct);
        }

        private IEnumerable<Task> CreateCameraReportsTasks(string temporaryReportsDir, CancellationToken ct)
        {
            var reportDirectory = Path.Combine(temporaryReportsDir, "CameraLogs");
            // Cameras sharing a serial number are reported once, so duplicates in the camera list
            // do not produce competing writes into CameraLogs.
            return cameraService.Cameras
                .Distinct((a, b) => a.SerialNumber == b.SerialNumber)
                .Select(camera => cameraServerReport.CreateReportAsync(camera, reportDirectory, ct));
        }

        private async Task CreateConfigurationSheetAsync(string temporaryReportsDir, CancellationToken ct)
        {
            // With no cameras there is nothing to describe, so no sheet is made.
            if (!cameraService.Cameras.Any())
            {
                return;
            }

            // This check sits outside the try, so cancellation here propagates. Cancellation
            // inside the try is only logged, and ZipAsync's own check then rethrows it.
            ct.ThrowIfCancellationRequested();

            Log.Info("Start creating configuration sheet");

            try
            {
                var cameraSiteConfiguration = await configurationSheetService.GetConfigurationDataAsync(ct);
                ct.ThrowIfCancellationRequested();

                var filePath = Path.Combine(temporaryReportsDir, "ConfigurationSheet.pdf");
                await configurationSheetService.CreateConfigurationSheetAsync(filePath, cameraSiteConfiguration);
            }
            catch (ConfigurationSheetException e)
            {
                Log.Warn($"Could not create configuration sheet. {e}");
            }
            catch (OperationCanceledException)
            {
                Log.Warn("Canceled configuration sheet creation.");
            }
            catch(FileNotFoundException e)
            {
                Log.Warn($"Could not find file when saving configuration sheet: {e}");
            }
            catch(FormatException e)
            {
                Log.Warn($"Invalid format when saving configuration sheet: {e}");
            }            
            catch (ArgumentException e)
            {
                Log.Warn($"Error when saving configuration sheet: {e}");
            }
        }

        /// <summary>
        /// Returns true on success and false when saving fails with an IO error, so a failed zip
        /// does not throw. The specific IO handlers come before the general IOException one, since
        /// both derive from it.
        /// </summary>
        private async Task<bool> ZipAsync(string fileName, string temporaryReportsDir, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                await ZipSubReportsAsync(temporaryReportsDir, fileName);
                Log.Info("Saving zip file is done. {0}", fileName);
                return true;
            }
            catch (FileNotFoundException e)
            {
                Log.Warn($"Failed to save zip file to: {fileName}, {e}");
            }
            catch (DirectoryNotFoundException e)
            {
                Log.Warn($"Failed to save zip file to: {fileName}, {e}");
            }
            catch (IOException e)
            {
                Log.Warn($"Failed to save zip file to: {fileName}, {e}");
            }
            return false;
        }

        /// <summary>
        /// Sets the archive layout: application data under "ApplicationData", user settings under
        /// "UserSettings", and the temp tree at the root. For example,
        /// "&lt;temp&gt;\ACC_...\DxDiag\dxDiag.txt" becomes "DxDiag/dxDiag.txt" in the zip.
        /// </summary>
        private Task ZipSubReportsAsync(string temporaryReportsDir, string systemReportFileName)
        {
            var systemReportWriter = zipArchiveWriterProvider();

            systemReportWriter.AddFilesFromDirectory(applicationDataPath.Value,
                "ApplicationData");
            systemReportWriter.AddFilesFromDirectory(currentUserApplicationDataPath.Value,
                "UserSettings");
            systemReportWriter.AddFilesFromDirectory(temporaryReportsDir);

            return systemReportWriter.SaveAsync(systemReportFileName);
        }

        /// <summary>
        /// Deletes the folder recursively. IO or access failures are logged and swallowed, so a
        /// locked file never fails the report.
        /// </summary>
        private static void Cleanup(string baseDirectory)
        {
            try
            {
                var directory = new DirectoryInfo(baseDirectory);
                if (directory.Exists)
                {
                    directory.Delete(true);
                }
            }
            catch (IOException e)
            {
                Log.Info($"Failed to clean up directory: {baseDirectory}, {e}");
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Info($"Failed to clean up directory: {baseDirectory}, {e}");
            }
        }

        /// <summary>
        /// Deletion errors on the output file are not caught here, so they replace the cancellation
        /// exception.
        /// </summary>
        private static void CleanupWhenCanceled(string temporaryReportsDirectory, string fileName)
        {
            Cleanup(temporaryReportsDirectory);
            var file = new FileInfo(fileName);
            if (file.Exists)
            {
                file.Delete();
            }
        }
        
    }
}
