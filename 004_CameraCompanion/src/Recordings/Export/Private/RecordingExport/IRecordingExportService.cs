/*
 * Exports recording clips, grouped by camera, to one target path with a signature string. It can
 * report progress as a double and takes a cancellation token. The outcome is an ExportResult, and
 * the format is read from SelectedExportFormat.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal interface IRecordingExportService
    {
        ExportFormat SelectedExportFormat { get; }

        Task<ExportResult> ExportRecordingsAsync(
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetFilePath,
            string digitalSignature,
            IProgressProducer<double> progressProducer = null,
            CancellationToken cancellationToken = default);
    }
}
