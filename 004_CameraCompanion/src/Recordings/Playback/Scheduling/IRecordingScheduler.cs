/*
 * Turns a camera's recordings, found within a search interval, into ScheduledRecordingClips.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public interface IRecordingScheduler
    {
        ScheduledRecordingClips ScheduleRecordings(CameraId cameraId, IEnumerable<Recording> recordings, DateTimeInterval searchInterval);
    }
}
