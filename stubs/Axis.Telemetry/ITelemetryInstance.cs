// Stand-in for the maker's telemetry library: sends events and exceptions.
namespace Telvonex.Telemetry
{
    using System;
    using System.Collections.Generic;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public interface ITelemetryInstance
    {
        void Event(string category, string label, IDictionary<string, string> properties);

        void Exception(string category, Exception exception, bool isFatal, IDictionary<string, string> properties);

        void Flush();

        void Enable(bool temporary);

        void Disable(bool temporary);
    }
}
