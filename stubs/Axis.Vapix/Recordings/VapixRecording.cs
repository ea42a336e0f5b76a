// Stand-in for the maker's Axis.Vapix.Recordings API: one recording as the device lists it.
namespace Axis.Vapix.Recordings
{
    using System;

    public class VapixRecording
    {
        public string RecordingId { get; set; }

        public string DiskId { get; set; }

        public int Source { get; set; }

        public string EventId { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? StartTimeLocal { get; set; }

        public DateTime? StopTime { get; set; }

        public RecordingVideoInfo VideoInfo { get; set; }

        public RecordingStatus Status { get; set; }

        public bool Locked { get; set; }
    }
}
