/*
 * Exports one recording clip from one camera to a target path as an awaitable task. It takes a
 * signature string, a time-based progress producer and a cancellation token.
 */
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFilterThreadSessionHelper
    {
        Task GetFilterThreadSessionAsync(
            Camera camera,
            RecordingClip recordingClip,
            string targetFilePath,
            string digitalSignature,
            IProgressProducer<TimeSpan> relativeExportProgress,
            CancellationToken cancellationToken);
    }
}
