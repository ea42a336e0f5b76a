// Stand-in for the maker's telemetry library: one recorded event or exception.
namespace Telvonex.Telemetry
{
    using System;
    using System.Collections.Generic;

    public class TelemetryItem
    {
        public DateTime Time { get; set; }

        public string Category { get; set; }

        public string Label { get; set; }

        public Exception Exception { get; set; }

        public bool IsFatal { get; set; }

        /// <summary>Event properties plus the context's ids (SessionId, UserId, TrackId, ...).</summary>
        public IDictionary<string, string> Properties { get; set; }
    }
}
