// Stand-in for the maker's AxisVideoElementLib: the enums, event arguments and exception of the video element.
using System;

namespace AxisVideoElementLib
{
    public enum H264QualityMode
    {
        Default,
        Smooth,
        High,
        VbrMaxBitrate
    }

    public enum VideoPlayerState
    {
        Uninitialized,
        Opening,
        Stopped,
        Paused,
        Playing,
        Closed
    }

    public enum RenderHardwareStrategy
    {
        Default,
        Software,
        Hardware
    }

    public enum GraphEventCode
    {
        Unknown,
        ErrorForCompressedTransport
    }

    public enum AxisVideoErrorCategory
    {
        Undetermined,
        Source,
        VMR,
        D3D,
        Overlay,
        VideoBuffer
    }

    public class GraphStateChangedEventArgs : EventArgs
    {
        public GraphStateChangedEventArgs(VideoPlayerState state) => State = state;

        public VideoPlayerState State { get; }
    }

    public class GraphErrorArgs : EventArgs
    {
        public GraphErrorArgs(int errorCode, GraphEventCode eventCode)
        {
            ErrorCode = errorCode;
            EventCode = eventCode;
        }

        public int ErrorCode { get; }

        public GraphEventCode EventCode { get; }
    }

    public class BufferingChangedEventArgs : EventArgs
    {
        public BufferingChangedEventArgs(bool isBuffering) => IsBuffering = isBuffering;

        public bool IsBuffering { get; }
    }

    public class AxisVideoException : Exception
    {
        public AxisVideoException(AxisVideoErrorCategory category, uint hr, string message)
            : base(message)
        {
            Category = category;
            HR = hr;
        }

        public AxisVideoErrorCategory Category { get; }

        public uint HR { get; }
    }
}
