// Stand-in for the maker's Axis.MediaStreaming library: the media type of a stream, as carried by its
// MediaType frame (the stand-in writes it as an ASCII line such as "video/H264").
namespace Axis.MediaStreaming
{
    using System;

    public class AxisMediaType
    {
        public AxisMediaType(string mediaType)
        {
            MediaType = mediaType ?? throw new ArgumentNullException(nameof(mediaType));
        }

        public string MediaType { get; }

        public override string ToString() => MediaType;
    }
}
