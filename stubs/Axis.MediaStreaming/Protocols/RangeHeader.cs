// Stand-in for the maker's Axis.MediaStreaming library: the RTSP Range header in clock (UTC) form.
namespace Axis.MediaStreaming.Protocols.Rtsp
{
    using System;
    using System.Globalization;

    public class RangeHeader
    {
        private const string ClockFormat = "yyyyMMdd'T'HHmmss.fff'Z'";

        public RangeHeader(DateTime start, DateTime? stop)
        {
            Start = start;
            Stop = stop;
        }

        public DateTime Start { get; }

        public DateTime? Stop { get; }

        public override string ToString() =>
            "clock=" + Start.ToUniversalTime().ToString(ClockFormat, CultureInfo.InvariantCulture) + "-" +
            (Stop?.ToUniversalTime().ToString(ClockFormat, CultureInfo.InvariantCulture) ?? string.Empty);

        public static RangeHeader Parse(string value)
        {
            var parts = value.Substring("clock=".Length).Split('-');
            var start = DateTime.ParseExact(parts[0], ClockFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            DateTime? stop = parts.Length > 1 && parts[1].Length > 0
                ? DateTime.ParseExact(parts[1], ClockFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                : (DateTime?)null;
            return new RangeHeader(start, stop);
        }
    }
}
