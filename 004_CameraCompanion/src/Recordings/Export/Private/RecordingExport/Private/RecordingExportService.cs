/*
 * Exports recording clips from several cameras into one target directory. The file player is
 * copied first, and if that fails nothing else runs. The clip durations are summed so that export
 * time reported later can be turned into a 0 to 1 progress fraction. The export then runs on a
 * long-running task: cameras are grouped by the export group service, and each clip is exported to
 * its own file while its result is collected. The per-clip results are folded into one overall
 * ExportResult, the folder is opened when anything succeeded, and the partial file of any failed
 * clip is deleted.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Playback.Scheduling;
using Common.Extensions;
using Common.FileSystem;
using Common.OS;
using Axis.MediaStreaming;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal class RecordingExportService : IRecordingExportService
    {
        /// <summary>
        /// Compared with each stream profile's VideoEncoding; if any profile of a camera uses it,
        /// that camera's clips are exported as ASF whatever the setting says.
        /// </summary>
        private const string H265Encoding = "h265";

        private readonly Func<string, IFile> fileProvider;
        private readonly IFilePlayerExporter filePlayerExporter;
        private readonly IShell shell;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IOpenExportFolderSetting openExportFolderSetting;
        private readonly ICameraErrorService cameraErrorService;
        private readonly IStreamProfilesCache streamProfilesCache;
        private readonly IExportGroupService exportGroupService;
        private readonly IFilterThreadSessionHelper filterThreadSessionHelper;
        private readonly IExportFormatSetting exportFormatSetting;

        public RecordingExportService(
            Func<string, IFile> fileProvider,
            IFilePlayerExporter filePlayerExporter,
            IShell shell,
            IFileSystemOperations fileSystemOperations,
            IOpenExportFolderSetting openExportFolderSetting,
            IExportFormatSetting exportFormatSetting,
            ICameraErrorService cameraErrorService,
            IStreamProfilesCache streamProfilesCache,
            IExportGroupService exportGroupService,
            IFilterThreadSessionHelper filterThreadSessionHelper)
        {
            this.fileProvider = fileProvider;
            this.filePlayerExporter = filePlayerExporter;
            this.shell = shell;
            this.fileSystemOperations = fileSystemOperations;
            this.openExportFolderSetting = openExportFolderSetting;
            this.exportFormatSetting = exportFormatSetting;
            this.cameraErrorService = cameraErrorService;
            this.streamProfilesCache = streamProfilesCache;
            this.exportGroupService = exportGroupService;
            this.filterThreadSessionHelper = filterThreadSessionHelper;
        }

        /// <summary>
        /// Reads the current setting on each access and ignores the per-camera H.265 override
        /// applied during export.
        /// </summary>
        public ExportFormat SelectedExportFormat => exportFormatSetting.Value.ExportFormat;

        public async Task<ExportResult> ExportRecordingsAsync(
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetDirectoryPath,
            string digitalSignature,
            IProgressProducer<double>? totalExportProgress = null,
            CancellationToken cancellationToken = default)
        {
            Parameter.RequiresNotNull(recordingsToExport);
            Parameter.RequiresNotNull(targetDirectoryPath);
            // An empty dictionary is rejected here, so at least one camera is always present
            // further down.
            Parameter.Requires(recordingsToExport.Count > 0);

            // The player is copied before any clip is exported; if it can't be copied, the call
            // ends as AllExportsFailed without touching any recording.
            if (!await CopyFilePlayerAsync(targetDirectoryPath))
            {
                return ExportResult.AllExportsFailed;
            }

            // A missing progress producer is replaced with a no-op one, so the reporting lambda
            // below needs no null check.
            totalExportProgress ??= Axis.Core.Threading.Progress<double>.None;

            // This is the denominator for progress; for example, clips of 30 s and 90 s give 120
            // s.
            var totalDuration = TimeSpan.Zero;
            foreach (var clipsPerCamera in recordingsToExport.Values)
            {
                foreach (var recording in clipsPerCamera)
                {
                    totalDuration += recording.ClipStopTime - recording.ClipStartTime;
                }
            }

            // The lambda captures this running total, and each reported TimeSpan is added to it as
            // an increment. With the example above, reports of 10 s and then 20 s give 30/120 =
            // 0.25.
            var totalTimeReported = TimeSpan.Zero;
            var relativeExportProgress = new Axis.Core.Threading.Progress<TimeSpan>(
                reportedTime =>
                {
                    totalTimeReported += reportedTime;
                    totalExportProgress.Report((double) totalTimeReported.Ticks / totalDuration.Ticks);
                });

            var individualExportResults =
                await GroupAndExportRecordingsAsync(recordingsToExport, targetDirectoryPath, digitalSignature,
                    relativeExportProgress, cancellationToken);

            // Mixed outcomes stay OneOrMoreFailed. All Successful gives AllExportsSuccessful, and
            // all MediaRuntimeException gives MediaRuntimeException. Any mix of only Failed and
            // MediaRuntimeException gives AllExportsFailed. An empty result sequence counts as all
            // successful, because All is true on an empty sequence.
            var exportResult = ExportResult.OneOrMoreFailed;
            if (individualExportResults.All(result => result == IndividualExportResult.Successful))
            {
                exportResult = ExportResult.AllExportsSuccessful;
            }
            else if (individualExportResults.All(result => result == IndividualExportResult.MediaRuntimeException))
            {
                exportResult = ExportResult.MediaRuntimeException;
            }
            else if (individualExportResults.All(result => result == IndividualExportResult.Failed || result == IndividualExportResult.MediaRuntimeException))
            {
                exportResult = ExportResult.AllExportsFailed;
            }

            // The folder is opened on full or partial success without awaiting it; FailOnFaulted
            // deals with a faulted open.
            if (exportResult != ExportResult.AllExportsFailed && exportResult != ExportResult.MediaRuntimeException)
            {
                Log.Info("Export completed, the export folder is opened.");
                OpenTargetDirectoryAsync(targetDirectoryPath).FailOnFaulted();
            }
            // Cancellation is checked after the folder decision, so a canceled partial export may
            // already have opened the folder but still reports Canceled.
            if (cancellationToken.IsCancellationRequested)
            {
                exportResult = ExportResult.Canceled;
            }
           
            return exportResult;
        }

        private Task<IEnumerable<IndividualExportResult>> GroupAndExportRecordingsAsync(
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetDirectoryPath,
            string digitalSignature,
            Axis.Core.Threading.Progress<TimeSpan> relativeExportProgress,
            CancellationToken cancellationToken)
        {
            // Moves the whole grouped export onto a long-running task so the caller's context
            // isn't held while clips are written.
            return LongRunningTask.Run(() => GroupAndExportAsync(recordingsToExport, targetDirectoryPath, digitalSignature, relativeExportProgress, cancellationToken));
        }

        private async Task<IEnumerable<IndividualExportResult>> GroupAndExportAsync(
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetDirectoryPath,
            string digitalSignature,
            Axis.Core.Threading.Progress<TimeSpan> relativeExportProgress,
            CancellationToken cancellationToken)
        {
            return await Log.Context(async () =>
            {
                // Each group's results are produced by ExportClipsForCamerasAsync and flattened by
                // SelectManyAsync into one sequence.
                var groupedCamerasLists = await exportGroupService.GroupAsync(recordingsToExport.Keys);

                // Serial numbers are joined only for the two log lines.
                var cameras = string.Join(", ", recordingsToExport.Keys.Select(c => c.SerialNumber));

                Log.Info($"RecordingExport: Starting recording export for cameras {cameras}.");

                var individualExportResults = await groupedCamerasLists.SelectManyAsync(groupedCameras =>
                    ExportClipsForCamerasAsync(groupedCameras, recordingsToExport, targetDirectoryPath, digitalSignature,
                        cancellationToken, relativeExportProgress));

                Log.Debug($"RecordingExport: Finished exporting recordings for cameras {cameras}.");

                return individualExportResults;
            });
        }

        private async Task<IEnumerable<IndividualExportResult>> ExportClipsForCamerasAsync(
            IEnumerable<Camera> cameras,
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetDirectoryPath,
            string digitalSignature,
            CancellationToken cancellationToken,
            Axis.Core.Threading.Progress<TimeSpan> relativeExportProgress)
        {
            var result = new List<IndividualExportResult>();

            // Within a group, cameras are exported one after another, and results keep camera and
            // clip order.
            foreach (var camera in cameras)
            {
                var exportResults = await ExportClipsAsync(
                    camera,
                    recordingsToExport.First(r => r.Key == camera).Value,
                    targetDirectoryPath,
                    digitalSignature,
                    cancellationToken,
                    relativeExportProgress);

                result = result.Concat(exportResults).ToList();
            }

            return result;
        }

        private async Task<IEnumerable<IndividualExportResult>> ExportClipsAsync(
            Camera camera,
            IEnumerable<RecordingClip> recordingsToExport,
            string targetDirectoryPath,
            string digitalSignature,
            CancellationToken cancellationToken,
            Axis.Core.Threading.Progress<TimeSpan> relativeExportProgress)
        {
            var exportResults = new List<IndividualExportResult>();

            await Log.Context(async () =>
            {
                // The start message is logged only when the export isn't already canceled.
                if (!cancellationToken.IsCancellationRequested)
                    Log.Info($"RecordingExport: Exporting recordings for camera {camera.SerialNumber}.");

                foreach (var recording in recordingsToExport)
                {
                    // After cancellation every remaining clip is recorded as Failed without being
                    // attempted, so there is still one result per clip.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        exportResults.Add(IndividualExportResult.Failed);
                        continue;
                    }

                    // Stream profiles are fetched again for every clip, and the format is chosen
                    // per clip before the target path is built, so the file extension matches it.
                    var exportFormat = (await streamProfilesCache.GetStreamProfilesAsync(camera.Id)).Any(s => s.VideoEncoding == H265Encoding) ?
                        ExportFormat.Asf :
                        exportFormatSetting.Value.ExportFormat;

                    var result = await ExportClipAsync(camera, recording, GetTargetFilepath(targetDirectoryPath, camera, recording.ClipStartTime, exportFormat),
                            digitalSignature, relativeExportProgress, exportFormat, cancellationToken);
                    exportResults.Add(result);
                }

                Log.Debug($"RecordingExport: Finished exporting recordings for camera {camera.SerialNumber}.");
            });

            return exportResults;
        }

        private async Task OpenTargetDirectoryAsync(string targetDirectoryPath)
        {
            // The folder is opened only when the user setting allows it.
            if (openExportFolderSetting.Value)
            {
                await shell.StartAsync(targetDirectoryPath, string.Empty, ProcessWindowStyle.Normal);
            }
        }

        private async Task<bool> CopyFilePlayerAsync(string targetDirectoryPath)
        {
            // Only IO and access errors are turned into false; any other exception propagates to
            // ExportRecordingsAsync.
            try
            {
                return await filePlayerExporter.CopyFilePlayerAsync(targetDirectoryPath);
            }
            catch (IOException ioException)
            {
                Log.Warn("Could not export AXIS File Player. {0}", ioException);
                // Only after an IOException is the partly filled destination cleaned up; an access
                // error is just logged.
                filePlayerExporter.CleanupDestinationFolder(targetDirectoryPath);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                Log.Warn("Could not export AXIS File Player. {0}", unauthorizedAccessException);
            }

            return false;
        }

        private string GetTargetFilepath(string targetDirectoryPath, Camera camera, DateTime startTime, ExportFormat exportFormat)
        {
            // The name comes from the camera name, the clip start converted to local time, and the
            // format's extension.
            var filename = fileSystemOperations.GetTimestampedFileName(camera.Name, startTime.ToLocalTime(), GetFileExtension(exportFormat));
            return Path.Combine(targetDirectoryPath, filename);
        }

        private async Task<IndividualExportResult> ExportClipAsync(Camera camera, RecordingClip recordingClip, string targetFilePath,
            string digitalSignature, IProgressProducer<TimeSpan> relativeExportProgress, ExportFormat exportFormat, CancellationToken cancellationToken = default)
        {
            // The recording id and the target path must both be present before anything is logged
            // or written.
            Parameter.RequiresNotNull(recordingClip.RecordingId, "recordingIdentifier");
            Parameter.RequiresNotNull(targetFilePath, nameof(targetFilePath));

            Log.Info("Asynchronous export, camera: {0}, recording: {1}, start: {2}, stop: {3}, target file: {4}",
                camera.Id, recordingClip.RecordingId, recordingClip.ClipStartTime.AsLogFormat(), recordingClip.ClipStopTime.AsLogFormat(), targetFilePath);

            // The path returned here has no extension, because AddSuffixIfFileExists rebuilds it
            // from the base name. TryDeleteTargetFile adds the extension back before deleting.
            targetFilePath = AddSuffixIfFileExists(targetFilePath);

            // Stays Failed for the no-contact, media and cancellation cases; only
            // MediaRuntimeException changes it.
            var result = IndividualExportResult.Failed;
            try
            {
                // Returning without an exception is the only success signal, and the early return
                // keeps the written file.
                await filterThreadSessionHelper.GetFilterThreadSessionAsync(camera, recordingClip, targetFilePath, digitalSignature, relativeExportProgress, cancellationToken);
                return IndividualExportResult.Successful;
            }
            catch (MediaRuntimeException ex)
            {
                Log.Warn($"Recording export failed. {ex}");
                result = IndividualExportResult.MediaRuntimeException;
            }
            catch (NoContactException ex)
            {
                Log.Warn($"Recording export failed. {ex}");
                // Losing contact with the camera is also passed to the camera error service,
                // unlike the other failures.
                await cameraErrorService.ReportErrorAsync(camera, ex);
            }
            catch (MediaException ex)
            {
                Log.Warn($"Recording export failed. {ex}");
            }
            catch (OperationCanceledException)
            {
                Log.Warn("The export was canceled.");
            }

            // Every failure path ends here and removes whatever partial output the failed attempt
            // left.
            TryDeleteTargetFile(targetFilePath, exportFormat);
            return result;
        }

        private string AddSuffixIfFileExists(string targetFilePath)
        {
            var directory = Path.GetDirectoryName(targetFilePath);
            // A path with no directory part is returned unchanged, with its extension still
            // attached.
            if (string.IsNullOrWhiteSpace(directory))
            {
                return targetFilePath;
            }

            // The existing files are compared by base name only, so a file that differs just by
            // extension still counts as taken. The result is a base name without extension.
            var uniqueFilename = fileSystemOperations.EnumerateFiles(directory)
                .Select(Path.GetFileNameWithoutExtension)
                .GetUniqueName(Path.GetFileNameWithoutExtension(targetFilePath));

            return Path.Combine(directory, uniqueFilename);
        }

        private void TryDeleteTargetFile(string filePath, ExportFormat exportFormat)
        {
            // Puts back the extension dropped earlier; for example, "dir/name" with Mp4 becomes
            // "dir/name.mp4", the file the export would have written.
            filePath = Path.ChangeExtension(filePath, GetFileExtension(exportFormat));
            var file = fileProvider(filePath);
            try
            {
                file.DeleteIfExisting();
            }
            catch (IOException ex)
            {
                Log.Warn($"Could not delete file \"{filePath}\": {ex}");
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn($"Could not delete file \"{filePath}\": {ex}");
            }
        }

        /// <summary>
        /// Maps the format to the extension used both when naming the target and when deleting it;
        /// any value other than Asf falls back to ".mp4".
        /// </summary>
        private static string GetFileExtension(ExportFormat exportFormat)
        {
            switch (exportFormat)
            {
                case ExportFormat.Asf:
                    return ".asf";
                case ExportFormat.Mp4:
                    return ".mp4";
                default:
                    return ".mp4";
            }
        }
    }
}
