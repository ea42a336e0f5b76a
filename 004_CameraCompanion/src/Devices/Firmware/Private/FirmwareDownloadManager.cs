/*
 * Lets callers that ask for the same firmware file share one download, keyed by the local path the
 * file will have. DownloadFirmwareAsync resolves that path, then under syncObj either skips the
 * download when the finished file already exists or joins or creates an entry in downloadTasks,
 * adding the caller's progress callback to it. The download writes a part file, renames it to the
 * final name, and only then drops its entry. When a download fails, each awaiting caller removes
 * the entry so a later call starts afresh. GetFirmwareStream opens the finished file for reading
 * and never downloads.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Web.FirmwareLegacy;
using Axis.Web.Net;
using Axis.Web.OAuth;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    using Axis.Core.Contracts;

    [SingleInstance]
    internal class FirmwareDownloadManager : IFirmwareDownloadManager
    {
        private readonly IFirmwareService firmwareService;
        private readonly IFirmwareFileOperations firmwareFileOperations;
        private readonly ITokenCredentialsService tokenCredentialsService;
        /// <summary>
        /// Shared download table keyed by final firmware path, read and written only under syncObj;
        /// an entry lives from the first request until the rename is done or a caller sees the task
        /// fail.
        /// </summary>
        private readonly Dictionary<string, DownloadTaskItem> downloadTasks = new Dictionary<string, DownloadTaskItem>();
        private readonly object syncObj = new object();

        public FirmwareDownloadManager(IFirmwareService firmwareService,
                                       IFirmwareFileOperations firmwareFileOperations,
                                       ITokenCredentialsService tokenCredentialsService)
        {
            this.firmwareService = firmwareService;
            this.firmwareFileOperations = firmwareFileOperations;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<string> DownloadFirmwareAsync(FirmwareInfo firmwareInfo, string modelName,
                                                        Action<DownloadTaskProgress> downloadProgress,
                                                        CancellationToken ct)
        {
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNullOrWhiteSpace(firmwareInfo.DownloadFirmwarePath);

            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            Task task;
            // The lookup and the insert happen in one lock, so two callers cannot both miss the
            // table and start two downloads. Because CreateDownloadStreamTaskAsync runs
            // synchronously up to its first await, the part file is also created inside this lock.
            lock (syncObj)
            {
                var credentials = tokenCredentialsService.GetCredentials();
                task = GetOrCreateTaskAsync(credentials, firmwareInfo, modelName, downloadProgress, ct);
            }

            try
            {
                await task;
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // Every caller awaiting the shared task sees the same exception and each removes
                // the entry; Remove on a missing key just returns false, so repeats do no harm.
                lock (syncObj)
                {
                    downloadTasks.Remove(firmwarePath);
                }
                throw;
            }
            // The same path is returned whether the file was downloaded now, joined from another
            // caller, or already on disk.
            return firmwarePath;
        }

        public Stream GetFirmwareStream(FirmwareInfo firmwareInfo, string modelName)
        {
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNullOrWhiteSpace(firmwareInfo.DownloadFirmwarePath);
            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            return firmwareFileOperations.OpenFirmwareFile(firmwarePath);
        }

        private Task GetOrCreateTaskAsync(TokenCredentials credentials,
                                          FirmwareInfo firmwareInfo,
                                          string modelName,
                                          Action<DownloadTaskProgress> downloadProgress,
                                          CancellationToken ct)
        {
            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            // Only the final name is checked, never the part file, and the final name only appears
            // after a completed rename, so a file found here is a whole download.
            if (firmwareFileOperations.FirmwareExists(firmwarePath))
            {
                Log.Info("Firmware file already found: {0}", firmwareInfo.DownloadFirmwarePath);
                return TaskBuilder.FromIsCompleted();
            }

            Log.Info("Trying to get task for: {0}", firmwareInfo.DownloadFirmwarePath);
            if (!downloadTasks.TryGetValue(firmwarePath, out var downloadTask))
            {
                Log.Info("Adding task for: {0}", firmwareInfo.DownloadFirmwarePath);
                var progressHandler = new DownloadProgressHandler();
                // The ct passed here belongs to the caller that creates the entry; callers that
                // join later share this task, and their own tokens are not passed to it.
                downloadTask = new DownloadTaskItem(CreateDownloadStreamTaskAsync(credentials,
                                                                                  firmwareInfo,
                                                                                  firmwarePath,
                                                                                  progressHandler,
                                                                                  ct),
                                                    progressHandler);
                downloadTasks.Add(firmwarePath, downloadTask);
            }

            // Runs for joiners too, so a late caller receives reports from this point on, not the
            // ones already sent.
            downloadTask.ProgressHandler.AddDownloadProgress(downloadProgress);
            return downloadTask.Task;
        }

        private async Task CreateDownloadStreamTaskAsync(TokenCredentials credentials,
                                                         FirmwareInfo firmwareInfo,
                                                         string firmwarePath,
                                                         DownloadProgressHandler progressHandler,
                                                         CancellationToken ct)
        {
            // For a final path ending in P3245-LV-10_12_1.bin, data goes to
            // P3245-LV-10_12_1.bin.part next to it.
            var tempPath = firmwarePath + FirmwareFileOperations.PartSuffix;
            // The stream is disposed before the rename, so the part file is closed when it is
            // moved.
            using (var fileStream = firmwareFileOperations.CreateFirmwareFile(tempPath))
            {
                await firmwareService.DownloadFirmwareAsync(fileStream, credentials, firmwareInfo, progressHandler.DownloadProgressNotifier, ct);
            }

            // The rename is given only the file name, as the target lies in the same folder as the
            // part file.
            await firmwareFileOperations.RenameFirmwareFileAsync(tempPath, Path.GetFileName(firmwarePath));
            // Removed from the table only after the rename, so a caller arriving meanwhile joins
            // this download instead of starting a second one over the same part file.
            lock (syncObj)
            {
                downloadTasks.Remove(firmwarePath);
            }
        }

        /// <summary>
        /// Pairs the shared task with its progress fan-out, so callers that join later can attach
        /// callbacks to a download already running.
        /// </summary>
        private class DownloadTaskItem
        {
            public DownloadTaskItem(Task task, DownloadProgressHandler progressHandler)
            {
                Task = task;
                ProgressHandler = progressHandler;
            }

            public Task Task { get; }

            public DownloadProgressHandler ProgressHandler { get; }
        }

        /// <summary>
        /// Fans one progress report out to every caller sharing the download. The list is
        /// locked, as callbacks are added while the download reports.
        /// </summary>
        private class DownloadProgressHandler
        {
            private readonly List<Action<DownloadTaskProgress>> downloadProgresses;

            public DownloadProgressHandler()
            {
                downloadProgresses = new List<Action<DownloadTaskProgress>>();
            }

            public void DownloadProgressNotifier(DownloadTaskProgress progress)
            {
                // Callbacks run while the lock is held, so an AddDownloadProgress call from
                // another thread waits until the current report has been sent to every callback.
                lock (downloadProgresses)
                {
                    foreach (var downloadProgress in downloadProgresses)
                    {
                        downloadProgress.Invoke(progress);
                    }
                }
            }

            public void AddDownloadProgress(Action<DownloadTaskProgress> progress)
            {
                lock (downloadProgresses)
                {
                    downloadProgresses.Add(progress);
                }
            }
        }
    }
}
