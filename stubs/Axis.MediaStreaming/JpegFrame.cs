// Stand-in for the maker's Axis.MediaStreaming library: a decoded video frame held as one JPEG picture.
namespace Axis.MediaStreaming
{
    using System;

    public class JpegFrame : MediaFrame
    {
        public JpegFrame(DateTime startTime, byte[] data)
            : base(MajorFormat.Video, startTime, data, true)
        {
        }
    }
}
