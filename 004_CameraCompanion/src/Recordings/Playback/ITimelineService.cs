/*
 * Timeline contract with a Tick event, a settable Position, a previewing flag and the current
 * RecordingClip.
 */
using CameraCompanion.Recordings.Playback.Scheduling;
using System;

namespace CameraCompanion.Recordings.Playback
{
    public interface ITimelineService
    {
        event EventHandler<TickEventArgs> Tick;
        DateTime Position { get; set; }

        bool IsPreviewing { get; set; }

        RecordingClip RecordingClip { get; }
    }
}
