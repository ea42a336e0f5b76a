// Stand-in for the maker's Axis.MediaStreaming library: media errors with a formatted message or
// with the kind of media that failed, and the readable names of the major frame formats.
namespace Axis.MediaStreaming
{
    using System;
    using System.Globalization;

    public enum ErrorMediaType
    {
        Unknown,
        Video,
        Audio
    }

    public partial class MediaException
    {
        public MediaException(string format, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, format, args))
        {
        }

        public MediaException(string message, ErrorMediaType mediaType, Exception innerException)
            : base(message, innerException)
        {
            MediaType = mediaType;
        }

        public ErrorMediaType MediaType { get; }
    }

    public static class MajorFormatDescription
    {
        public static string GetDescription(MajorFormat majorFormat) => majorFormat.ToString();
    }
}
