/*
 * Declares schedule trigger reasons and the schedule service contract. The service starts, steps
 * and repositions recording playback, raises ScheduleTriggered and search status events, and
 * checks a position for a recording.
 */
using System;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public enum ScheduleTrigger
    {
        StartPlayback,
        BeforePlayback,
        NoRecordingAvailable,
    }

    public interface IScheduleService
    {
        event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;
        event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        bool PlayRecording(DateTime? position = null);
        void PlayNextRecording();
        void PlayPreviousRecording();
        void MoveToPreviousRecordingEnd(TimeSpan endOffset);
        bool HasRecording(DateTime position);
    }
}
