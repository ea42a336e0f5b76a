/*
 * A media-frame write filter that collects its results as a list of JPEG frames.
 */
using Axis.MediaStreaming;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameReceiver : IWriteFilter<MediaFrame>
    {
        IList<JpegFrame> Frames { get; }
    }
}
