/*
 * Builds a byte-filter thread that streams metadata and events, with no video or audio, from one
 * camera and feeds the frames to that camera's metadata receiver. CreateFilterThread looks up the
 * camera's address and port in the connection info cache and builds matching RTSP and HTTP URIs
 * for that endpoint. HttpRtspClientInitializer then wires a client into the new thread. The
 * receiver comes from the injected factory, keyed by serial number. A MediaException raised during
 * setup is rethrown as FilterThreadCreationException, which carries the serial number in its
 * message.
 */
using System;
using Axis.Core.Globalization;
using Axis.MediaStreaming;
using Axis.MediaStreaming.RtspClient;
using Axis.MediaStreaming.RtspClient.HttpConnection;
using Axis.Vapix.Common.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Media.Metadata.Private
{
    internal class FilterThreadCreator : IFilterThreadCreator
    {
        private const int DefaultBufferSize = 8192;
        /// <summary>
        /// Passed as the sequence-number gap argument when the HTTP/RTSP client configuration is
        /// built.
        /// </summary>
        private const int MaxRtpSequenceNumberGap = 2500;
        private const string RtspMetadataUrl = "rtsp://{0}:{1}/axis-media/media.amp?video=0&audio=0&metadata=1&event=on";
        private const string HttpMetadataUrl = "http://{0}:{1}/axis-media/media.amp?video=0&audio=0&metadata=1&event=on";
        private const string MetadataFilterThreadName = "MetadataFilterThread";

        private readonly IVapixUserAgentConfiguration userAgentConfiguration;
        private readonly Func<string, IMetadataReceiver> metadataReceiverProvider;
        private readonly IConnectionInfoCache connectionInfoCache;

        public FilterThreadCreator(IVapixUserAgentConfiguration userAgentConfiguration, Func<string, IMetadataReceiver> metadataReceiverProvider, IConnectionInfoCache connectionInfoCache)
        {
            this.userAgentConfiguration = userAgentConfiguration;
            this.metadataReceiverProvider = metadataReceiverProvider;
            this.connectionInfoCache = connectionInfoCache;
        }

        public IFilterThread CreateFilterThread(Camera camera)
        {
            ConnectionInfo connectionInfo = connectionInfoCache.GetConnectionInfo(camera.SerialNumber);

            var httpMetadataUri = new Uri($"{HttpMetadataUrl}".FormatInvariant(connectionInfo.Address, connectionInfo.Port));
            var rtspMetadataUri = new Uri($"{RtspMetadataUrl}".FormatInvariant(connectionInfo.Address, connectionInfo.Port));
            var metadataThread = new ByteFilterThread(System.Threading.ThreadPriority.AboveNormal, DefaultBufferSize)
            {
                ThreadName = MetadataFilterThreadName
            };

            try
            {
                HttpRtspClientConfiguration httpRtspClientConfiguration = CreateHttpRtspClientConfiguration(
                    camera,
                    rtspMetadataUri,
                    userAgentConfiguration.GetUserAgent(),
                    httpMetadataUri);

                // The receiver is cast to IMediaFrameWriteFilter. If the factory's object does not
                // implement it, an InvalidCastException escapes, because only MediaException is
                // wrapped.
                HttpRtspClientInitializer.InitializeHttpRtspClient(
                    metadataThread,
                    (IMediaFrameWriteFilter)metadataReceiverProvider(camera.SerialNumber),
                    httpRtspClientConfiguration);
            }
            catch (MediaException e)
            {
                throw new FilterThreadCreationException($"Failed to create a metadata stream for {camera.SerialNumber}", e);
            }

            return metadataThread;
        }

        private static HttpRtspClientConfiguration CreateHttpRtspClientConfiguration(Camera camera, Uri uriRtsp, string userAgent, Uri uriHttp)
        {
            var rtspSessionParameters = new RtspClientSessionParameters(uriRtsp, userAgent);
            // The credentials come from the camera. Fixed spans of 15 and 30 seconds go to the
            // HTTP connection configuration. Clock drift handling is set to inactive, and the last
            // two settings are left null.
            var httpConnectionParameters = new HttpConnectionConfiguration(uriHttp, camera.Credentials,
                TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30), userAgent);
            return new HttpRtspClientConfiguration(rtspSessionParameters,
                httpConnectionParameters, ClockDriftSettings.Inactive, MaxRtpSequenceNumberGap, null, null);
        }
    }
}
