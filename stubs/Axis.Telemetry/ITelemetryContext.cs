// Stand-in for the maker's telemetry library: what the program tells it about itself and the run.
namespace Telvonex.Telemetry
{
    using System;
    using System.Collections.Generic;

    public interface ITelemetryContext
    {
        string InstrumentationKey { get; }

        string UserId { get; }

        string SessionId { get; }

        string TrackId { get; }

        string UserAgent { get; }

        string ProductVersion { get; }

        string OperatingSystem { get; }

        bool MessageLimiterActive { get; }

        int MessageLimiterMaxMessages { get; }

        TimeSpan MessageLimiterOvertimeSpan { get; }

        IDictionary<string, string> CustomProperties { get; }

        IExtendedTelemetryProcessor[] GetCustomExtendedTelemetryProcessor();
    }
}
