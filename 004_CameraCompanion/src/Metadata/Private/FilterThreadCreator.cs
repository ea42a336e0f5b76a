/*
 * Sets up a byte filter thread that streams a device's metadata over RTSP carried on HTTP.
 * CreateFilterThreadAsync looks up connection info by serial number and creates the thread. The
 * private builder then derives an RTSP session URL and an HTTP host URL from one metadata URL, and
 * combines them with the user agent, credentials and timeouts. HttpRtspClientInitializer receives
 * the thread, that configuration and the metadata receiver chosen by serial number. The thread is
 * returned unstarted.
 */
namespace CameraCompanion.Metadata.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.MediaStreaming;
    using Axis.MediaStreaming.RtspClient;
    using Axis.MediaStreaming.RtspClient.HttpConnection;
    using Axis.Web.Net;
    using CameraCompanion.Common.Net;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Media.Streaming;
    using CameraCompanion.Media.Streaming.Private;
    using CameraCompanion.SecurityMode;
    using ClockDriftSettingsExtensions = CameraCompanion.Common.MediaStreamingExtensions.ClockDriftSettingsExtensions;

    /// <summary>
    /// Carries the MediaException that stopped a metadata stream from being set up, kept as the
    /// inner exception.
    /// </summary>
    internal class FilterThreadCreationException : Exception
    {
        public FilterThreadCreationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    internal class FilterThreadCreator : IFilterThreadCreator
    {
        private const int DefaultBufferSize = 8192;
        private const int MaxRtpSequenceNumberGap = 2500;
        /// <summary>
        /// Replaces the whole query of the metadata URL when the HTTP host URL is built, while the
        /// RTSP session URL keeps the original query.
        /// </summary>
        private const string MetadataHttpQueryParameters = "video=0&audio=0&event=on";
        private const string MetadataFilterThreadName = "MetadataFilterThread";

        private readonly IWebUserAgentConfiguration webUserAgentConfiguration;
        private readonly Func<string, IMetadataReceiver> metadataReceiverProvider;
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly ITunnelAddressHandler tunnelAddressHandler;
        private readonly IRtspUrlBuilder rtspUrlBuilder;
        private readonly IHttpsCertificateValidationService httpsCertificateValidationService;

        public FilterThreadCreator(
            IWebUserAgentConfiguration webUserAgentConfiguration,
            Func<string, IMetadataReceiver> metadataReceiverProvider,
            IConnectionInfoProvider connectionInfoProvider,
            ITunnelAddressHandler tunnelAddressHandler,
            IRtspUrlBuilder rtspUrlBuilder,
            IHttpsCertificateValidationService httpsCertificateValidationService)
        {
            this.webUserAgentConfiguration = webUserAgentConfiguration;
            this.metadataReceiverProvider = metadataReceiverProvider;
            this.connectionInfoProvider = connectionInfoProvider;
            this.tunnelAddressHandler = tunnelAddressHandler;
            this.rtspUrlBuilder = rtspUrlBuilder;
            this.httpsCertificateValidationService = httpsCertificateValidationService;
        }

        /// <summary>
        /// The caller owns starting the returned thread and stopping it later. Connection info is
        /// fetched outside the try block, so its failures are not wrapped. Only a MediaException
        /// from building the configuration or initializing the client becomes
        /// FilterThreadCreationException, and any other exception passes through unchanged.
        /// </summary>
        public async Task<IFilterThread> CreateFilterThreadAsync(Device device)
        {
            var connectionInfo = await this.connectionInfoProvider.CreateAsync(device.SerialNumber);

            var filterThread = new ByteFilterThread(
                ThreadPriority.AboveNormal,
                DefaultBufferSize)
            {
                ThreadName = MetadataFilterThreadName,
            };

            try
            {
                var rtspClientConfiguration = await this.CreateHttpRtspClientConfigurationAsync(
                    device,
                    connectionInfo);
                // The receiver provider is called on every creation with the device's serial
                // number.
                HttpRtspClientInitializer.InitializeHttpRtspClient(
                    filterThread,
                    this.metadataReceiverProvider(device.SerialNumber),
                    rtspClientConfiguration);
            }
            catch (MediaException e)
            {
                throw new FilterThreadCreationException($"Failed to create a metadata stream for {device}", e);
            }

            return filterThread;
        }

        private async Task<HttpRtspClientConfiguration> CreateHttpRtspClientConfigurationAsync(Device device, ConnectionInfo connectionInfo)
        {
            // The tunneling result decides which extra streaming headers are built below.
            var isTunneling = this.tunnelAddressHandler.TryGetAddress(connectionInfo.Address, out var address);
            var rtspUri = await this.rtspUrlBuilder.CreateMetadataUrlAsync(device.SerialNumber);

            // Both URLs come from the same metadata URL: the session URL is built from its query,
            // and the host URL swaps that query for the fixed metadata query.
            var sessionUri = this.rtspUrlBuilder.CreateRtspClientSessionUrl(rtspUri.Query);
            var hostUri = BuildHttpUri(rtspUri);

            var userAgent = this.webUserAgentConfiguration.GetUserAgent();
            var additionalHeaders = AdditionalStreamingHeaders.GetHeaders(isTunneling, device.SerialNumber);

            var rtspClientSessionParameters = new RtspClientSessionParameters(
                sessionUri,
                userAgent);

            // The same user agent string goes into both the RTSP session parameters and the HTTP
            // connection, and the certificate callback comes from the shared validation service.
            var httpConnectionConfiguration = new HttpConnectionConfiguration(
                hostUri,
                device.Credentials,
                TimeSpan.FromSeconds(30),
                TimeSpan.FromSeconds(30),
                userAgent,
                false,
                this.httpsCertificateValidationService.CertificateCallback,
                additionalHeaders: additionalHeaders);

            return new HttpRtspClientConfiguration(
                rtspClientSessionParameters,
                httpConnectionConfiguration,
                ClockDriftSettingsExtensions.WithoutDriftValidation(ClockDriftSettings.Inactive),
                MaxRtpSequenceNumberGap,
                null,
                null,
                false,
                30);
        }

        private static Uri BuildHttpUri(Uri rtspUri)
        {
            return new UriBuilder(rtspUri) { Scheme = "http", Query = MetadataHttpQueryParameters }.Uri;
        }
    }
}
