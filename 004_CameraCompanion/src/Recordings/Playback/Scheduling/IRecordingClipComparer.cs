namespace CameraCompanion.Recordings.Playback.Scheduling
{
    using System.Collections.Generic;

    /// <summary>Orders the clips of a schedule.</summary>
    public interface IRecordingClipComparer : IComparer<RecordingClip>
    {
    }
}
