/*
 * Creates a transcoder for a given video media type and video information, wired to an output
 * write filter.
 */
using Axis.MediaStreaming;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameTranscoderProvider
    {
        IMediaFrameTranscoder CreateTranscoder(AxisMediaType videoMediaType, VideoInformation videoInformation, IWriteFilter<MediaFrame> outputFilter);
    }
}
