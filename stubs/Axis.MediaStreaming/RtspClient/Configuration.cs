// Stand-in for the maker's Axis.MediaStreaming library: RTSP-over-HTTP client settings.
namespace Axis.MediaStreaming.RtspClient
{
    using System;
    using Axis.MediaStreaming.RtspClient.HttpConnection;

    public class RtspClientSessionParameters
    {
        public RtspClientSessionParameters(Uri sessionUrl, string userAgent, string rangeHeaderValue = null)
        {
            SessionUrl = sessionUrl ?? throw new ArgumentNullException(nameof(sessionUrl));
            UserAgent = userAgent;
            RangeHeaderValue = rangeHeaderValue;
        }

        public Uri SessionUrl { get; }

        public string UserAgent { get; }

        public string RangeHeaderValue { get; }
    }

    public class ClockDriftSettings
    {
        public static readonly ClockDriftSettings Inactive = new ClockDriftSettings(double.MaxValue, TimeSpan.Zero, 0, TimeSpan.Zero);

        public ClockDriftSettings(double compensationThreshold, TimeSpan tolerance, double smoothingFactor, TimeSpan maxDrift)
        {
            CompensationThreshold = compensationThreshold;
            Tolerance = tolerance;
            SmoothingFactor = smoothingFactor;
            MaxDrift = maxDrift;
        }

        public double CompensationThreshold { get; }

        public TimeSpan Tolerance { get; }

        public double SmoothingFactor { get; }

        public TimeSpan MaxDrift { get; }
    }

    public class HttpRtspClientConfiguration
    {
        public HttpRtspClientConfiguration(RtspClientSessionParameters sessionParameters, HttpConnectionConfiguration httpConnectionConfiguration,
            ClockDriftSettings clockDriftSettings, int maxRtpSequenceNumberGap, DateTime? streamStartTime, TimeSpan? maxStreamDuration = null,
            bool isLowLatency = false, double defaultFrameRate = 30)
        {
            SessionParameters = sessionParameters ?? throw new ArgumentNullException(nameof(sessionParameters));
            HttpConnectionConfiguration = httpConnectionConfiguration ?? throw new ArgumentNullException(nameof(httpConnectionConfiguration));
            ClockDriftSettings = clockDriftSettings;
            MaxRtpSequenceNumberGap = maxRtpSequenceNumberGap;
            StreamStartTime = streamStartTime;
            MaxStreamDuration = maxStreamDuration;
            IsLowLatency = isLowLatency;
            DefaultFrameRate = defaultFrameRate;
        }

        public RtspClientSessionParameters SessionParameters { get; }

        public HttpConnectionConfiguration HttpConnectionConfiguration { get; }

        public ClockDriftSettings ClockDriftSettings { get; }

        public int MaxRtpSequenceNumberGap { get; }

        public DateTime? StreamStartTime { get; }

        public TimeSpan? MaxStreamDuration { get; }

        public bool IsLowLatency { get; }

        public double DefaultFrameRate { get; }
    }
}

namespace Axis.MediaStreaming.RtspClient.HttpConnection
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Security;

    public class HttpConnectionConfiguration
    {
        public HttpConnectionConfiguration(Uri uri, NetworkCredential credentials, TimeSpan connectTimeout, TimeSpan keepConnectionTimeout,
            string userAgent, bool useProxy = false, RemoteCertificateValidationCallback remoteCertificateValidationCallBack = null,
            IReadOnlyDictionary<string, string> additionalHeaders = null)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Credentials = credentials;
            ConnectTimeout = connectTimeout;
            KeepConnectionTimeout = keepConnectionTimeout;
            UserAgent = userAgent;
            UseProxy = useProxy;
            RemoteCertificateValidationCallBack = remoteCertificateValidationCallBack;
            AdditionalHeaders = additionalHeaders ?? new Dictionary<string, string>();
        }

        public Uri Uri { get; }

        public NetworkCredential Credentials { get; }

        public TimeSpan ConnectTimeout { get; }

        public TimeSpan KeepConnectionTimeout { get; }

        public string UserAgent { get; }

        public bool UseProxy { get; }

        public RemoteCertificateValidationCallback RemoteCertificateValidationCallBack { get; }

        public IReadOnlyDictionary<string, string> AdditionalHeaders { get; }
    }
}
