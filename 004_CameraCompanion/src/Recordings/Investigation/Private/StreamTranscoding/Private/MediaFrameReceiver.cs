using Axis.MediaStreaming;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// End of the transcode chain: keeps every JPEG frame the transcoder hands on, in stream order;
    /// other frames are dropped.
    /// </summary>
    internal class MediaFrameReceiver : IMediaFrameReceiver
    {
        public IList<JpegFrame> Frames { get; } = new List<JpegFrame>();

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public FilterInfo GetFilterInfo() => new FilterInfo(nameof(MediaFrameReceiver));

        public void Write(MediaFrame item)
        {
            if (item is JpegFrame jpegFrame)
            {
                Frames.Add(jpegFrame);
            }
        }
    }
}
