/*
 * Builds the media pipelines that pull a camera stream through RTSP carried over HTTP and pass it
 * through chains of frame filters, each chain run by its own byte filter thread. Live and playback
 * threads end in a writer that sends raw bytes to a data channel. Recording threads end in a
 * filter the caller supplies. Each public method wires its chain from the output end backwards,
 * setting each stage's Output to the stage built just before it. It then hands the head of the
 * chain to BuildRtspClientFiltersAsync, which resolves the connection, tunnel headers and
 * certificate callback and attaches the HTTP RTSP client to the thread. The user agent,
 * buffered-frame limit and URL builder are captured once in the constructor, while timeouts and
 * the sequence gap are read from the setting on every build.
 */
using System;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using Axis.MediaStreaming.Protocols.Rtsp;
using Axis.MediaStreaming.RtspClient;
using Axis.MediaStreaming.RtspClient.HttpConnection;
using Axis.MediaStreaming.ServerClientConnection;
using Axis.Web.Net;
using CameraCompanion.Common.MediaStreamingExtensions;
using CameraCompanion.Common.Net;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class FilterThreadProvider : IFilterThreadProvider
    {
        /// <summary>
        /// Passed as the stream start time for every recorded-media stream built by
        /// BuildLocalStorageRtspFiltersAsync; live streams pass null instead.
        /// </summary>
        private static readonly DateTime PlaybackStartTimestamp = DateTime.MinValue;
        /// <summary>
        /// Given to the playback StreamInfoWriter together with the recording duration and initial
        /// position.
        /// </summary>
        private static readonly TimeSpan PlaybackBufferSize = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Threshold handed to MediaStartTimeVerifier, used only when a playback start time is
        /// requested.
        /// </summary>
        private static readonly TimeSpan StartTimeWarnThreshold = TimeSpan.FromSeconds(33);

        /// <summary>
        /// Buffer size given to every ByteFilterThread this class creates, whatever the stream
        /// type.
        /// </summary>
        private const int MediaDataBufferSize = 8192;
        /// <summary>
        /// Queue limit for each MediaFrameInterleaver in the playback and recording chains.
        /// </summary>
        private const int VideoAudioInterleaverMaxQueueLength = 2000;

        private readonly IMediaStreamingConfigurationSetting mediaStreamingConfigurationSetting;
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly Func<IAudioDiscarder> audioDiscarderProvider;
        private readonly IRtspUrlBuilder rtspUrlBuilder;
        private readonly ITunnelAddressHandler tunnelAddressHandler;
        private readonly IHttpsCertificateValidationService httpsCertificateValidationService;
        /// <summary>
        /// Read once here, so every live frame buffer uses the value present at construction,
        /// unlike the timeouts read again on each build.
        /// </summary>
        private readonly int maxNumberBufferedFrames;
        private readonly string userAgent;

        public FilterThreadProvider(IMediaStreamingConfigurationSetting mediaStreamingConfigurationSetting, Func<IRtspUrlBuilder> rtspUrlBuilderProvider,
            IWebUserAgentConfiguration userAgentConfiguration, IConnectionInfoProvider connectionInfoProvider, Func<IAudioDiscarder> audioDiscarderProvider,
            ITunnelAddressHandler tunnelAddressHandler, IHttpsCertificateValidationService httpsCertificateValidationService)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(mediaStreamingConfigurationSetting, nameof(mediaStreamingConfigurationSetting));
            Axis.Core.Contracts.Parameter.RequiresNotNull(rtspUrlBuilderProvider, nameof(rtspUrlBuilderProvider));

            this.mediaStreamingConfigurationSetting = mediaStreamingConfigurationSetting;
            this.connectionInfoProvider = connectionInfoProvider;
            this.audioDiscarderProvider = audioDiscarderProvider;
            this.tunnelAddressHandler = tunnelAddressHandler;
            this.httpsCertificateValidationService = httpsCertificateValidationService;

            // Resolved once and reused for every RTSP session and HTTP connection this provider
            // creates.
            userAgent = userAgentConfiguration.GetUserAgent();

            var configuration = mediaStreamingConfigurationSetting.Value;
            maxNumberBufferedFrames = configuration.MaxNumberBufferedFrames;

            // The factory is called once, and the resulting builder is shared by all live,
            // playback and recording threads.
            rtspUrlBuilder = rtspUrlBuilderProvider();
        }

        /// <summary>
        /// Frames travel from the RTSP client through the data rate filter, the bounded
        /// asynchronous buffer, an optional frame rate monitor, the stream info writer, the video
        /// info receiver and the end-of-stream writer, and end as bytes written to dataChannel.
        /// </summary>
        public async Task<IFilterThread> CreateLiveThreadAsync(StreamingSessions.LiveConnectionPoint liveConnectionPoint, IExtendedDataChannel dataChannel)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(liveConnectionPoint, nameof(liveConnectionPoint));
            Axis.Core.Contracts.Parameter.RequiresNotNull(dataChannel, nameof(dataChannel));

            var serverInformation = liveConnectionPoint.MediaServerInformation;
            // Live threads run at Normal priority, while playback threads are created with
            // AboveNormal.
            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.Normal, MediaDataBufferSize)
            {
                ThreadName = await GetFilterThreadNameAsync(serverInformation, "LiveView")
            };

            // One writer per thread; the lambda below captures it together with dataChannel and
            // filterThread, so every byte block is written to this channel along with its owning
            // thread.
            var targetWriter = new TargetWriter();

            var mediaStreamWriter = new MediaFrameStreamWriter
            {
                Output = new TargetWriteFilter(new Axis.MediaStreaming.TargetWriter((byte[] bytes, int offset, int count) =>
                {
                    targetWriter.Write(dataChannel, filterThread, bytes, offset, count);
                }))
            };

            var mediaFrameWriter = new EndOfStreamFrameWriter { Output = mediaStreamWriter };

            var videoInfo = new VideoInfoReceiver { Output = mediaFrameWriter };
            // The handler removes itself after its first call, so VideoInfoAction runs at most
            // once per thread.
            videoInfo.VideoInfoReceived += OneTimeEventHandlerWhenDiscardedOccurs(liveConnectionPoint.VideoInfoAction, videoInfo);

            var streamInfo = new StreamInfoWriter { Output = videoInfo };

            var liveBuffer = new AsynchronousFrameBuffer(maxNumberBufferedFrames)
            {
                Output = CreateMediaFrameWriterFilter(liveConnectionPoint, streamInfo)
            };

            // Placed at the head of the chain, so the data rate is measured before buffering and
            // reported through UpdateDataRateAction.
            var dataRateFilter = new DataRateFilter(new DataRateCalculator(),
                liveConnectionPoint.UpdateDataRateAction)
            {
                Output = liveBuffer
            };

            // The query of this URL becomes the session URL below, while
            // BuildRtspClientFiltersAsync drops the query for the HTTP connection itself.
            var rtspUrl = await rtspUrlBuilder.CreateLiveUrlAsync(serverInformation.SerialNumber,
                serverInformation.VideoSourceIndex, liveConnectionPoint.LiveMediaConfiguration);

            var sessionParameters = new RtspClientSessionParameters(
                rtspUrlBuilder.CreateRtspClientSessionUrl(rtspUrl.Query), userAgent);

            // Live streams pass no start time and keep the default frame rate of 30.
            await BuildRtspClientFiltersAsync(filterThread, rtspUrl, dataRateFilter, serverInformation, sessionParameters,
                ClockDriftSettings.Inactive.WithoutDriftValidation());

            return filterThread;
        }

        /// <summary>
        /// Frames go interleaver, frame rate limiter, then optionally start-time verifier and
        /// pre-roller, then stream info, video info, end-of-stream and byte writer to dataChannel.
        /// </summary>
        public async Task<IFilterThread> CreatePlaybackThreadAsync(MediaServerInformation serverInformation, PlaybackConfiguration playbackConfiguration,
            DateTime? startTime, IExtendedDataChannel dataChannel, Action<VideoInformation> videoInfoAction, double frameRateLimit, double frameRate)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(serverInformation, nameof(serverInformation));
            Axis.Core.Contracts.Parameter.RequiresNotNull(playbackConfiguration, nameof(playbackConfiguration));
            Axis.Core.Contracts.Parameter.RequiresNotNull(dataChannel, nameof(dataChannel));

            // frameRateLimit caps the limiter below, and frameRate becomes the RTSP client's
            // default frame rate.
            Axis.Core.Contracts.Parameter.Requires(frameRateLimit > 0, $"Frame rate limit must be greater than 0");
            Axis.Core.Contracts.Parameter.Requires(frameRate > 0, $"Frame rate can not be less or equal to 0");

            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.AboveNormal, MediaDataBufferSize)
            {
                ThreadName = await GetFilterThreadNameAsync(serverInformation, "Playback")
            };

            var targetWriter = new TargetWriter();

            var mediaStreamWriter = new MediaFrameStreamWriter
            {
                Output = new TargetWriteFilter(new Axis.MediaStreaming.TargetWriter((byte[] bytes, int offset, int count) =>
                {
                    targetWriter.Write(dataChannel, filterThread, bytes, offset, count);
                }))
            };

            var mediaFrameWriter = new EndOfStreamFrameWriter { Output = mediaStreamWriter };

            var videoInfo = new VideoInfoReceiver { Output = mediaFrameWriter };
            videoInfo.VideoInfoReceived += OneTimeEventHandlerWhenDiscardedOccurs(videoInfoAction, videoInfo);

            var streamInfo = new StreamInfoWriter(playbackConfiguration.Duration,
                playbackConfiguration.InitialPosition, 1.0, PlaybackBufferSize) { Output = videoInfo };

            IWriteFilter<MediaFrame> streamTimestampFrameWriter;

            // A start time puts the verifier in front of the pre-roller ahead of stream info, and
            // also adds a Range header to the session; without one, the limiter writes straight to
            // stream info.
            if (startTime.HasValue)
            {
                var framePreRoller = new FramePreRoller(startTime.Value) { Output = streamInfo };
                streamTimestampFrameWriter = new MediaStartTimeVerifier(startTime.Value, StartTimeWarnThreshold) { Output = framePreRoller };
            }
            else
            {
                streamTimestampFrameWriter = streamInfo;
            }

            var frameRateLimitingFilter = new LimitFrameRateFilter(new MediaFrameRateLimiter(0.03, 0.3), frameRateLimit)
            {
                Output = streamTimestampFrameWriter
            };

            // The interleaver is the head of the playback chain and receives frames directly from
            // the RTSP client.
            var frameInterleaver = new MediaFrameInterleaver(VideoAudioInterleaverMaxQueueLength) { Output = frameRateLimitingFilter };

            await BuildLocalStorageRtspFiltersAsync(filterThread, frameInterleaver, serverInformation,
                playbackConfiguration.RecordingIdentifier, startTime, frameRate);

            return filterThread;
        }

        /// <summary>
        /// Frames go interleaver, video info receiver, then the caller's outputFilter; the stop
        /// time is passed on so the Range header gets both bounds.
        /// </summary>
        public async Task<IFilterThread> CreateRecordingOutputThreadAsync(MediaServerInformation serverInformation, string recordingIdentifier,
            DateTime startTime, DateTime stopTime, IWriteFilter<MediaFrame> outputFilter, string threadType, double frameRate = 30, bool discardAudio = false)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(serverInformation, nameof(serverInformation));
            Axis.Core.Contracts.Parameter.RequiresNotNull(recordingIdentifier, nameof(recordingIdentifier));
            Axis.Core.Contracts.Parameter.Requires(frameRate > 0, "The recording frame rate cannot be less or equal to zero");
            Axis.Core.Contracts.Parameter.RequiresNotNull(outputFilter, nameof(outputFilter));
            Axis.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(threadType, nameof(threadType));

            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.Normal, MediaDataBufferSize)
            {
                ThreadName = await GetFilterThreadNameAsync(serverInformation, threadType)
            };

            var videoInfoReceiver = new VideoInfoReceiver { Output = outputFilter };
            var frameInterleaver = new MediaFrameInterleaver(VideoAudioInterleaverMaxQueueLength) { Output = videoInfoReceiver };
            var audioDiscarder = audioDiscarderProvider();
            audioDiscarder.Output = frameInterleaver;

            // With discardAudio set, the discarder is the head and its output is the interleaver;
            // otherwise frames enter the interleaver directly.
            await BuildLocalStorageRtspFiltersAsync(filterThread, discardAudio ? audioDiscarder : frameInterleaver,
                serverInformation, recordingIdentifier, startTime, frameRate, stopTime);

            return filterThread;
        }

        /// <summary>
        /// Wraps videoInfoAction in a handler that reports the first VideoInfoReceived event and
        /// then unsubscribes from the receiver.
        /// </summary>
        private static EventHandler<VideoInfoEventArgs> OneTimeEventHandlerWhenDiscardedOccurs(
            Action<VideoInformation> videoInfoAction,
            VideoInfoReceiver videoInfoReceiver)
        {
            // Declared as null first so the lambda can refer to itself when it removes itself from
            // the event.
            EventHandler<VideoInfoEventArgs> handler = null;
            handler = (s, e) =>
            {
                videoInfoAction(new VideoInformation(e.VideoInfo.TransformMetadataToVideo.Elements));
                videoInfoReceiver.VideoInfoReceived -= handler;
            };
            return handler;
        }

        private async Task BuildLocalStorageRtspFiltersAsync(ByteFilterThread filterThread, IWriteFilter<MediaFrame> mediaFrameWriteFilter,
            MediaServerInformation serverInformation, string recordingIdentifier, DateTime? startTime, double frameRate, DateTime? stopTime = null)
        {
            var rtspUrl = await rtspUrlBuilder.CreatePlaybackUrlAsync(serverInformation.SerialNumber, recordingIdentifier, true);

            RtspClientSessionParameters sessionParameters;

            var rtspClientUrl = rtspUrlBuilder.CreateRtspClientSessionUrl(rtspUrl.Query);
            // A Range header is built only from a start time, with the optional stop time; without
            // a start time the session has no range value.
            if (startTime != null)
            {
                var range = new RangeHeader(startTime.Value, stopTime);
                sessionParameters = new RtspClientSessionParameters(rtspClientUrl, userAgent, rangeHeaderValue: range.ToString());
            }
            else
            {
                sessionParameters = new RtspClientSessionParameters(rtspClientUrl, userAgent);
            }

            // Every stored-media stream uses PlaybackStartTimestamp and the caller's frame rate,
            // while clock drift stays inactive and unvalidated.
            await BuildRtspClientFiltersAsync(filterThread, rtspUrl, mediaFrameWriteFilter, serverInformation, sessionParameters,
                ClockDriftSettings.Inactive.WithoutDriftValidation(), PlaybackStartTimestamp, frameRate);
        }

        /// <summary>
        /// Shared final step for live, playback and recording threads, connecting the head filter
        /// to an HTTP-tunneled RTSP client on the given thread.
        /// </summary>
        private async Task BuildRtspClientFiltersAsync(ByteFilterThread filterThread, Uri rtspUrl,
            IWriteFilter<MediaFrame> mediaFrameWriteFilter, MediaServerInformation serverInformation,
            RtspClientSessionParameters sessionParameters, ClockDriftSettings clockDriftSettings,
            DateTime? streamStartTime = null, double defaultFrameRate = 30.0)
        {
            // Connection info is looked up by serial number here, as GetFilterThreadNameAsync also
            // does for the same thread.
            var connectionInfo = await connectionInfoProvider.CreateAsync(serverInformation.SerialNumber);
            // The tunnel flag decides which extra headers AdditionalStreamingHeaders adds to the
            // HTTP requests.
            var isTunnelConnection = tunnelAddressHandler.IsTunnelAddress(connectionInfo.Address);

            var uriBuilder = new UriBuilder(rtspUrl) { Scheme = Uri.UriSchemeHttp, Query = string.Empty, Fragment = string.Empty };

            var additionalHeaders = AdditionalStreamingHeaders.GetHeaders(isTunnelConnection, serverInformation.SerialNumber);

            // Credentials come from the server information, and HTTPS certificates are checked
            // through the validation service's callback.
            var httpConnectionConfiguration = new HttpConnectionConfiguration(
                uriBuilder.Uri,
                serverInformation.Credentials,
                mediaStreamingConfigurationSetting.Value.ConnectTimeout,
                mediaStreamingConfigurationSetting.Value.KeepConnectionTimeout,
                userAgent,
                remoteCertificateValidationCallBack: httpsCertificateValidationService.CertificateCallback,
                additionalHeaders: additionalHeaders);

            var rtspClientConfiguration =
                new HttpRtspClientConfiguration(sessionParameters, httpConnectionConfiguration, clockDriftSettings,
                    mediaStreamingConfigurationSetting.Value.MaxRtpSequenceNumberGap,
                    streamStartTime, defaultFrameRate: defaultFrameRate);

            // Attaches the RTSP client to filterThread so received frames are written into
            // mediaFrameWriteFilter.
            HttpRtspClientInitializer.InitializeHttpRtspClient(filterThread, mediaFrameWriteFilter, rtspClientConfiguration);
        }

        /// <summary>
        /// Names the thread after the device endpoint, video source and type, leaving out port 80:
        /// address cam, port 80, source 1, LiveView gives cam/1_LiveView, and port 8080 gives
        /// cam:8080/1_LiveView.
        /// </summary>
        private async Task<string> GetFilterThreadNameAsync(MediaServerInformation serverInformation, string threadType)
        {
            var connectionInfo = await connectionInfoProvider.CreateAsync(serverInformation.SerialNumber);

            return connectionInfo.Port == 80
                ? $"{connectionInfo.Address}/{serverInformation.VideoSourceIndex}_{threadType}"
                : $"{connectionInfo.Address}:{connectionInfo.Port}/{serverInformation.VideoSourceIndex}_{threadType}";
        }

        /// <summary>
        /// A missing configuration, profile or frame rate counts as 0; a value of 0 or less returns
        /// streamInfoWriter unchanged, while for example 15 inserts a FrameRateMonitor for 15 fps
        /// in front of it.
        /// </summary>
        private static IWriteFilter<MediaFrame> CreateMediaFrameWriterFilter(StreamingSessions.LiveConnectionPoint liveConnectionPoint,
            IWriteFilter<MediaFrame> streamInfoWriter)
        {
            var requestedFps = liveConnectionPoint.LiveMediaConfiguration?.StreamProfile?.FrameRate ?? 0;

            return requestedFps <= 0
                ? streamInfoWriter
                : CreateFrameRateMonitor(streamInfoWriter, liveConnectionPoint.MediaServerInformation.SerialNumber,
                    liveConnectionPoint.MediaServerInformation.VideoSourceIndex, requestedFps);
        }

        /// <summary>
        /// The monitor receives the next stage, the camera serial number, the video source index
        /// and the requested rate.
        /// </summary>
        private static IWriteFilter<MediaFrame> CreateFrameRateMonitor(IWriteFilter<MediaFrame> streamInfoWriter, string serialNumber,
            uint videoSourceIndex, int requestedFps)
        {
            return new FrameRateMonitor(streamInfoWriter, serialNumber, videoSourceIndex, requestedFps);
        }
    }
}
