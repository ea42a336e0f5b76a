namespace CameraCompanion.Recordings
{
    using System;
    using Axis.Vapix.Recordings;

    /// <summary>
    /// One recording of a camera as the search found it, with its stop time already closed for a
    /// recording that is still running. Two recordings are equal when id, disk and times match.
    /// </summary>
    public class Recording : IEquatable<Recording>
    {
        public Recording(
            string recordingId,
            string diskId,
            int width,
            int height,
            float frameRate,
            DateTime startTime,
            DateTime stopTime,
            RecordingCategory recordingCategory,
            RecordingStatus status,
            bool locked)
        {
            RecordingId = recordingId;
            DiskId = diskId;
            Width = width;
            Height = height;
            FrameRate = frameRate;
            StartTime = startTime;
            StopTime = stopTime;
            RecordingCategory = recordingCategory;
            Status = status;
            Locked = locked;
        }

        public string RecordingId { get; }

        public string DiskId { get; }

        public int Width { get; }

        public int Height { get; }

        public float FrameRate { get; }

        public DateTime StartTime { get; }

        public DateTime StopTime { get; }

        public RecordingCategory RecordingCategory { get; }

        public RecordingStatus Status { get; }

        public bool Locked { get; }

        public Recording WithStopTime(DateTime stopTime)
            => new Recording(RecordingId, DiskId, Width, Height, FrameRate, StartTime, stopTime, RecordingCategory, Status, Locked);

        public bool Equals(Recording other)
            => other != null && RecordingId == other.RecordingId && DiskId == other.DiskId && StartTime == other.StartTime && StopTime == other.StopTime;

        public override bool Equals(object obj) => Equals(obj as Recording);

        public override int GetHashCode() => (RecordingId ?? string.Empty).GetHashCode() ^ StartTime.GetHashCode();

        public override string ToString() => $"{RecordingId} {StartTime:O}-{StopTime:O} {RecordingCategory}";
    }
}
