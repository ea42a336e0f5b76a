/*
 * A cursor over one camera's timeline clips for a search interval. It tracks a current clip, along
 * with a low quality counterpart and scheduled start and stop times. It can move forward, back, to
 * a position, or reset, and it answers whether a position falls inside the current recording or
 * any recording.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;
using System;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public interface ISchedule
    {
        CameraId CameraId { get; }
        DateTimeInterval SearchInterval { get; }
        IList<RecordingClip> TimelineClips { get; }

        bool IsAtBeginning { get; }
        bool IsAtEnd { get; }

        RecordingClip CurrentRecordingClip { get; }
        RecordingClip CurrentLowQualityClip { get; }
        DateTime CurrentScheduledStartTime { get; }
        DateTime CurrentScheduledStopTime { get; }
        bool IsPlayingCurrentRecording { get; set; }
        void MoveToPosition(DateTime position);
        void MoveNext();
        void MovePrevious();
        void Reset();
        bool IsPositionWithinCurrentRecording(DateTime position);
        bool IsPositionWithinAnyRecording(DateTime position);
        IEnumerable<RecordingClip> GetHighRecordingsWithinInterval(DateTimeInterval interval);
    }
}
