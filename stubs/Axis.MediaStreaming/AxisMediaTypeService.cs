// Stand-in for the maker's Axis.MediaStreaming library: media types carried by MediaType (and VideoFormat) frames
// (the stand-in writes them as ASCII lines such as "video/H264" and "audio/AAC").
namespace Axis.MediaStreaming
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public interface IAxisMediaTypeService
    {
        IReadOnlyList<string> GetMediaTypes(MediaFrame mediaFrame);

        string TryGetVideoType(IEnumerable<string> mediaTypes);

        MediaFrame CreateMediaTypeFrame(string mediaType);
    }

    public class AxisMediaTypeService : IAxisMediaTypeService
    {
        public IReadOnlyList<string> GetMediaTypes(MediaFrame mediaFrame) =>
            Encoding.ASCII.GetString(mediaFrame.GetData()).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        public string TryGetVideoType(IEnumerable<string> mediaTypes) =>
            mediaTypes.FirstOrDefault(t => t.StartsWith("video/", StringComparison.OrdinalIgnoreCase));

        public MediaFrame CreateMediaTypeFrame(string mediaType) =>
            new MediaFrame(MajorFormat.MediaType, DateTime.UtcNow, Encoding.ASCII.GetBytes(mediaType ?? string.Empty));
    }
}
