// Stand-in for the maker's Axis.MediaStreaming library: one timed media sample and its kind.
namespace Axis.MediaStreaming
{
    using System;

    public enum MajorFormat
    {
        Audio,
        Video,
        Generic,
        VideoFormat,
        VideoInfo,
        Metadata,
        Timeline,
        Event,
        MediaType,
        Configuration
    }

    public class MediaFrame
    {
        private readonly byte[] data;

        public MediaFrame(MajorFormat majorFormat, DateTime startTime, byte[] data, bool isSyncPoint = false)
        {
            MajorFormat = majorFormat;
            StartTime = startTime;
            this.data = data ?? new byte[0];
            IsSyncPoint = isSyncPoint;
        }

        public MajorFormat MajorFormat { get; }

        public DateTime StartTime { get; }

        public bool IsSyncPoint { get; }

        public byte[] GetData() => data;
    }
}
