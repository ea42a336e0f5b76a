/*
 * Collects the fixed values the telemetry library reads: instrumentation key, user, track and
 * session identifiers, product version and operating system. Each value is read once in the
 * constructor from the injected providers and then kept read-only, so later changes in those
 * sources are not seen. The message limiter is switched off and no extra telemetry processors are
 * supplied.
 */
using Telvonex.Telemetry;
using System;
using System.Collections.Generic;

namespace Common.Telemetry.Private
{
    internal class TelemetryContext : ITelemetryContext
    {
        private const string InstrumentationKeyDev = "<dev-instrumentation-key>";
        private const string InstrumentationKeyProd = "<prod-instrumentation-key>";

        private readonly IExtendedTelemetryProcessor[] noProcessors;
        private readonly IProductVersionProvider productVersionProvider;

        public TelemetryContext(
            ISystemInformationService systemInformationService,
            IProductVersionProvider productVersionProvider,
            ITrackIdProvider trackIdProvider,
            ISessionIdProvider sessionIdProvider)
        {
            this.productVersionProvider = productVersionProvider;

            InstrumentationKey = GetInstrumentationKey();
            // UserId and TrackId both hold the track ID, each from its own registry read through
            // the provider.
            UserId = trackIdProvider.GetTrackId();
            TrackId = trackIdProvider.GetTrackId();
            SessionId = sessionIdProvider.SessionId;
            UserAgent = String.Empty;
            ProductVersion = productVersionProvider.GetProductVersion();
            OperatingSystem = systemInformationService.GetOperatingSystem();
            noProcessors = new IExtendedTelemetryProcessor[0];
            MessageLimiterActive = false;
            MessageLimiterMaxMessages = 0;
            MessageLimiterOvertimeSpan = TimeSpan.FromSeconds(0);
        }

        public string InstrumentationKey { get; }
        public string UserId { get; }
        public string SessionId { get; }
        public string TrackId { get; }
        public string UserAgent { get; }
        public string ProductVersion { get; }
        public string OperatingSystem { get; }
        public bool MessageLimiterActive { get; }
        public int MessageLimiterMaxMessages { get; }
        public TimeSpan MessageLimiterOvertimeSpan { get; }
        public IDictionary<string, string> CustomProperties { get; }

        public IExtendedTelemetryProcessor[] GetCustomExtendedTelemetryProcessor()
        {
            // The same empty array is returned on every call.
            return noProcessors;
        }

        private string GetInstrumentationKey()
        {
            // The provider's IsReleaseCandidate picks the key; the shown provider returns true, so
            // the production key is chosen.
            return productVersionProvider.IsReleaseCandidate
                ? InstrumentationKeyProd
                : InstrumentationKeyDev;
        }
    }
}
