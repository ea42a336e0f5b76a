/*
 * Per-camera checks over a time interval: whether anything can be exported, and which recording
 * clips fall within that interval.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal interface IRecordingClipService
    {
        bool CanExport(CameraId cameraId, DateTimeInterval exportInterval);

        IEnumerable<RecordingClip> GetExportClipsWithinInterval(
            CameraId cameraId, DateTimeInterval exportInterval);
    }
}
