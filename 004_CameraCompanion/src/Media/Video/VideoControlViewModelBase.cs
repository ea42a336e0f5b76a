/*
 * Base view model for a live video control showing one camera. It reads PTZ, tilt, lens and
 * stream-profile data from caches, builds a live media configuration, registers a
 * LiveConnectionPoint with the streaming session service, then sets ConnectionUrl and
 * RequestedState so the view can start playback. ActualState reports coming back from the view
 * drive status reporting and, for error states, delayed reconnects paced by the reconnection
 * timer. A session id guarded by syncRoot lets a stop, or a newer start, make the results of an
 * earlier start that is still in flight do nothing. OnLoadedAsync subscribes to connection status
 * changes and session errors, and OnUnloaded releases them and stops the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Extensions;
using Axis.UI.Mvvm;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using AxisVideoElementLib;
using AxisVideoTransformLib;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.LensParam;
using CameraCompanion.Devices.Ptz;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using JetBrains.Annotations;
using Camera = CameraCompanion.Cameras.Camera;

namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Derived classes supply IsAllowedToStart and may override the capability, dewarp, data-rate
    /// and configuration hooks, while this base class owns the connection lifecycle.
    /// </summary>
    internal abstract class VideoControlViewModelBase : ViewModelBase, IVideoControlViewModel
    {
        private readonly ILog log = Log.Create();

        private readonly IStreamingSessionService streamingSessionService;
        private readonly IPtzCapabilitiesCache ptzCapabilitiesCache;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly ITiltOrientationCache tiltOrientationCache;
        private readonly IUrlBuilder urlBuilder;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IReconnectionTimer reconnectionTimer;
        private readonly INativeImageHeightCache nativeImageHeightCache;
        private readonly ILensProfileCache lensProfileCache;
        private readonly IStreamProfilesCache streamProfileCache;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Lock around sessionId, reconnectCancellation, connectionPoint and streamingSessionError,
        /// which are touched both from the calling thread and from work started with Task.Run.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Point currently registered with the streaming session service; null before the first
        /// successful start and after StopLiveView.
        /// </summary>
        private LiveConnectionPoint connectionPoint;
        /// <summary>
        /// Created on each start and cancelled, disposed and cleared by StopLiveView; Reconnect
        /// takes its token, so a pending delayed reconnect is dropped once the view stops.
        /// </summary>
        private CancellationTokenSource reconnectCancellation;
        /// <summary>
        /// Id of the latest start. StopLiveView sets it to Guid.Empty, and StartLiveViewAsync
        /// compares its own id against it before acting on awaited results.
        /// </summary>
        private Guid sessionId;
        /// <summary>
        /// Last known connection status for this camera; Reconnect only retries while it is Ok.
        /// </summary>
        private ConnectionStatus connectionStatus;

        private IDisposable connectionStatusSubscription;
        /// <summary>
        /// Last error reported for the current connection point, read by HandleStatusChange to
        /// decide whether to flag a streaming error.
        /// </summary>
        private StreamingSessionError streamingSessionError;

        protected VideoControlViewModelBase(
            [NotNull] VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IPtzCapabilitiesCache ptzCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache,
            ITiltOrientationCache tiltOrientationCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IDefaultStreamProfileService defaultStreamProfileService,
            IReconnectionTimer reconnectionTimer,
            IConnectionStatusService connectionStatusService,
            INativeImageHeightCache nativeImageHeightCache,
            ILensProfileCache lensProfileCache,
            IStreamProfilesCache streamProfileCache,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            this.streamingSessionService = streamingSessionService;
            this.ptzCapabilitiesCache = ptzCapabilitiesCache;
            this.deviceInfoCache = deviceInfoCache;
            this.tiltOrientationCache = tiltOrientationCache;
            CameraStatusControlViewModel = cameraStatusControlViewModel;
            this.urlBuilder = urlBuilder;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.reconnectionTimer = reconnectionTimer;
            this.nativeImageHeightCache = nativeImageHeightCache;
            this.lensProfileCache = lensProfileCache;
            this.streamProfileCache = streamProfileCache;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.connectionStatusService = connectionStatusService;
            Camera = parameters.Camera;
            StreamProfileQuality = parameters.Quality;
            // Identity until the first VideoInformation callback supplies a real transform through
            // SetTransformationMatrix.
            VideoTransformationMatrix = Matrix.Identity;
            // Initial snapshot; OnLoadedAsync reads it again before subscribing to later changes.
            connectionStatus = connectionStatusService.GetStatus(Camera.SerialNumber);
        }

        /// <summary>
        /// Checked when the view loads, when streaming is enabled and when ActualState would become
        /// Playing.
        /// </summary>
        protected abstract bool IsAllowedToStart { get; }

        /// <summary>
        /// Reflects RequestedState, not ActualState, so it reads true as soon as Connect requests
        /// Play, even before video arrives. Setting true while starting is not allowed falls
        /// through to StopLiveView.
        /// </summary>
        public bool IsStreamingEnabled
        {
            get => RequestedState == RequestedState.Play;
            set
            {
                if (value && IsAllowedToStart)
                {
                    // The setter does not wait for the start; the returned task is handed to
                    // FailOnFaulted.
                    StartLiveViewAsync().FailOnFaulted();
                }
                else
                {
                    StopLiveView();
                }
            }
        }

        public Camera Camera { get; }

        public RequestedState RequestedState
        {
            get => Get<RequestedState>();
            set => Set(value);
        }

        public Size Resolution
        {
            get => Get<Size>();
            set => Set(value);
        }

        /// <summary>
        /// Unchanged values are ignored, and a Playing report is dropped while starting is not
        /// allowed. The first Stopped after None is stored silently, neither reported to the status
        /// view model nor passed to HandleStatusChange. Every other change is reported, then
        /// handled, which may reset the reconnection timer or schedule a reconnect.
        /// </summary>
        public ActualState ActualState
        {
            get => Get<ActualState>();
            set
            {
                if (ActualState != value)
                {
                    if (value == ActualState.Playing && !IsAllowedToStart)
                    {
                        return;
                    }

                    if (value == ActualState.Stopped && ActualState == ActualState.None)
                    {
                        Set(value);
                        return;
                    }

                    Set(value);
                    CameraStatusControlViewModel.ReportVideoControlStatus(value);
                    HandleStatusChange();
                }
            }
        }

        public bool HasStreamingError
        {
            get => Get<bool>();
            set => Set(value);
        }

        public Uri ConnectionUrl
        {
            get => Get<Uri>();
            private set => Set(value);
        }

        public int Volume
        {
            get => Get<int>();
            set => Set(value);
        }

        public H264QualityMode QualityMode
        {
            get => Get<H264QualityMode>();
            set => Set(value);
        }

        public bool HasAudio
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The previous value is read before Set, so OnDewarpTransformChanged fires only when
        /// Equals says the transform really changed.
        /// </summary>
        public IDewarpingTransform DewarpTransform
        {
            get => Get<IDewarpingTransform>();
            set
            {
                var current = DewarpTransform;
                Set(value);
                if (!Equals(current, value))
                {
                    OnDewarpTransformChanged(value);
                }
            }
        }

        /// <summary>
        /// Set to true by Reconnect before it waits for a retry.
        /// </summary>
        public bool ReuseControl
        {
            get => Get<bool>();
            set => Set(value);
        }

        public Matrix VideoTransformationMatrix
        {
            get => Get<Matrix>();
            private set => Set(value);
        }

        public Vector3D LensProfile
        {
            get => Get<Vector3D>();
            set => Set(value);
        }

        public int NativeImageHeight
        {
            get => Get<int>();
            set => Set(value);
        }

        public ICameraStatusControlViewModel CameraStatusControlViewModel { get; }

        protected bool AudioDisabled { get; set; }

        protected StreamProfileQuality StreamProfileQuality { get; }

        /// <summary>
        /// Only the reconnect cancellation source is released here; the status subscription and
        /// event handler are released in OnUnloaded.
        /// </summary>
        public void Dispose()
        {
            reconnectCancellation?.Dispose();
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            // Read again because the status may have changed between construction and load; each
            // later notification for this camera overwrites it.
            connectionStatus = connectionStatusService.GetStatus(Camera.SerialNumber);
            // Only notifications whose serial number matches this camera's are handled.
            connectionStatusSubscription = connectionStatusService.ConnectionStatusChanged
                .Where(status => status.SerialNumber == Camera.SerialNumber).Subscribe(status =>
                {
                    HandleConnectionStatusUpdatedAsync(status).FailOnFaulted();
                });
            streamingSessionService.SessionErrorOccurred += StreamingSessionServiceSessionErrorOccurred;
            log.Info($"Loaded: Starting live view for {Camera}");
            if (IsAllowedToStart)
            {
                // A control that is already playing is not restarted.
                if (ActualState != ActualState.Playing)
                {
                    CameraStatusControlViewModel.ReportConnecting();
                    // Task.Run moves the cache lookups and connection setup off the calling
                    // thread; awaiting it keeps OnLoadedAsync pending until the start has finished
                    // or failed.
                    await Task.Run(async () => await StartLiveViewAsync());
                }
            }
            else
            {
                CameraStatusControlViewModel.ReportNoStreamingAllowed();
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Requires OnLoadedAsync to have run first, since that is where the subscription is
            // created.
            connectionStatusSubscription.Dispose();
            log.Info($"Unloaded: Stopping live view for {Camera}");
            // Goes through StopLiveView, which cancels any pending reconnect, unregisters the
            // connection point and reports Stopped.
            IsStreamingEnabled = false;
            streamingSessionService.SessionErrorOccurred -= StreamingSessionServiceSessionErrorOccurred;
        }

        protected virtual void OnDewarpTransformChanged(IDewarpingTransform dewarpingTransform)
        {
        }

        protected virtual void NotifyCapabilitiesUpdated(
            PtzCapabilities ptzCapabilities,
            TiltOrientation tiltOrientation)
        {
        }

        /// <summary>
        /// Returns at once when already Playing. Otherwise it takes a new session id and
        /// cancellation source, loads capabilities and configuration, and starts the connection.
        /// After each awaited phase it acts only if its id is still current: if StopLiveView ran
        /// during the cache lookups, sessionId is Guid.Empty and StartConnection is skipped.
        /// </summary>
        protected Task StartLiveViewAsync()
        {
            return Log.Context(async () =>
            {
                if (ActualState == ActualState.Playing)
                {
                    return;
                }
                Log.Debug("Start LiveView for camera: {0}", Camera.SerialNumber);
                var currentSessionId = Guid.NewGuid();
                lock (syncRoot)
                {
                    sessionId = currentSessionId;
                    // A new source per start, so the next StopLiveView cancels the tokens that
                    // Reconnect takes from this session.
                    reconnectCancellation = new CancellationTokenSource();
                }

                try
                {
                    var ptzCapabilities = await ptzCapabilitiesCache.GetPtzCapabilitiesAsync(Camera.Id);
                    var tiltOrientation = await tiltOrientationCache.GetTiltOrientationAsync(Camera.Id);
                    // Native image height and lens profile are fetched only when a tilt
                    // orientation applies; otherwise they keep their previous values.
                    if (tiltOrientation != TiltOrientation.NotApplicable)
                    {
                        NativeImageHeight = await nativeImageHeightCache.GetNativeImageHeightAsync(Camera.SerialNumber);
                        LensProfile = await lensProfileCache.GetLensProfilesAsync(Camera.SerialNumber);
                    }

                    // The lock is held through the hook call so a concurrent stop cannot
                    // invalidate the session between the check and the call.
                    lock (syncRoot)
                    {
                        if (currentSessionId == sessionId)
                        {
                            NotifyCapabilitiesUpdated(ptzCapabilities, tiltOrientation);
                        }
                    }

                    var liveMediaConfiguration = await GetLiveMediaConfigurationAsync();

                    lock (syncRoot)
                    {
                        if (currentSessionId == sessionId)
                        {
                            StartConnection(liveMediaConfiguration);
                        }
                    }
                }
                catch (CameraRemovedException exception)
                {
                    // Errors that belong to a stale session are swallowed without being reported.
                    lock (syncRoot)
                    {
                        if (currentSessionId == sessionId)
                        {
                            Log.Warn($"Camera removed: {exception}");
                            CameraStatusControlViewModel.ReportCameraRemoved();
                        }
                    }
                }
                catch (VapixException exception)
                {
                    // Invalid credentials get their own report, and any other VapixException is
                    // shown as no contact. Exceptions of other types are not caught here and fault
                    // the returned task.
                    lock (syncRoot)
                    {
                        if (currentSessionId == sessionId)
                        {
                            if (exception is InvalidCredentialsException)
                            {
                                CameraStatusControlViewModel.ReportInvalidCredentials();
                            }
                            else
                            {
                                CameraStatusControlViewModel.ReportNoContact();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Under the lock it cancels any pending reconnect delay, invalidates the session id and
        /// detaches the connection point; unregistering and status updates happen after the lock is
        /// released. The final Stopped is stored silently when the previous state was None.
        /// </summary>
        protected void StopLiveView()
        {
            LiveConnectionPoint point;

            lock (syncRoot)
            {
                if (reconnectCancellation != null)
                {
                    reconnectCancellation.Cancel();
                    reconnectCancellation.Dispose();
                    reconnectCancellation = null;
                }

                sessionId = Guid.Empty;
                point = connectionPoint;
                connectionPoint = null;
            }

            Log.Debug($"Stop live view called for connection point {point}");
            ConnectionUrl = null;
            if (point != null)
            {
                CameraStatusControlViewModel.StopListening();
                streamingSessionService.UnregisterConnectionPoint(point);
            }

            ActualState = ActualState.Stopped;
        }

        /// <summary>
        /// The default builds the configuration only from the selected profile and AudioDisabled;
        /// device info and video source index are passed in for overrides.
        /// </summary>
        protected virtual async Task<ILiveMediaConfiguration> GetLiveViewConfigAsync(
            IEnumerable<StreamProfile> streamProfiles,
            DeviceInfo deviceInfo,
            uint videoSourceIndex)
        {
            return new LiveMediaConfiguration(
                await GetSelectedStreamProfileAsync(StreamProfileQuality, streamProfiles),
                AudioDisabled);
        }

        /// <summary>
        /// Converts the camera for VAPIX, then asks for the default High profile name for High
        /// quality and the default Low name for any other quality.
        /// </summary>
        protected async Task<string> GetCameraStreamProfileNameAsync(StreamProfileQuality quality)
        {
            var camera = await toVapixDeviceConverter.ToVapixCameraAsync(Camera);
            return quality == StreamProfileQuality.High
                ? await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera)
                : await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);
        }

        protected virtual void UpdateDataRate(DataRate dataRate)
        {
        }

        /// <summary>
        /// Looks up the default profile name the same way as GetCameraStreamProfileNameAsync, then
        /// returns the first profile whose name matches it exactly under string Equals, or null
        /// when the list is empty or nothing matches.
        /// </summary>
        protected async Task<StreamProfile> GetSelectedStreamProfileAsync(
            StreamProfileQuality quality,
            IEnumerable<StreamProfile> streamProfiles)
        {
            var camera = await toVapixDeviceConverter.ToVapixCameraAsync(Camera);
            var profileName = quality == StreamProfileQuality.High
                ? await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera)
                : await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

            return streamProfiles.FirstOrDefault(
                s => s.Name.Equals(profileName));
        }

        /// <summary>
        /// Device info is keyed by serial number and stream profiles by camera id; both are passed
        /// on with the video source index.
        /// </summary>
        private async Task<ILiveMediaConfiguration> GetLiveMediaConfigurationAsync()
        {
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(Camera.SerialNumber);
            var streamProfiles = await streamProfileCache.GetStreamProfilesAsync(Camera.Id);
            return await GetLiveViewConfigAsync(streamProfiles, deviceInfo, Camera.VideoSourceIndex);
        }

        /// <summary>
        /// Errors for any other point, such as one already replaced, are ignored; the stored value
        /// is read by the next HandleStatusChange.
        /// </summary>
        private void StreamingSessionServiceSessionErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
        {
            lock (syncRoot)
            {
                if (ReferenceEquals(e.ConnectionPoint, connectionPoint))
                {
                    streamingSessionError = e.Error;
                }
            }
        }

        /// <summary>
        /// Stable states reset the reconnection timer so the next retry starts from its first
        /// interval. Decoder, rendering, media-component and media-ended failures retry without
        /// flagging an error. NotReady, NoAudioHardware and ConnectionError also retry, and flag
        /// HasStreamingError only when the last session error is Unknown. Connecting changes
        /// nothing, and an unrecognized state fails an assertion.
        /// </summary>
        private void HandleStatusChange()
        {
            log.Debug($"Connection status reported: {ActualState}");
            switch (ActualState)
            {
                case ActualState.None:
                case ActualState.NoContact:
                    HasStreamingError = false;
                    break;
                case ActualState.Stopped:
                case ActualState.Paused:
                case ActualState.Playing:
                    HasStreamingError = false;
                    reconnectionTimer.Reset();
                    break;
                case ActualState.DecoderError:
                case ActualState.RenderingError:
                case ActualState.MediaComponentError:
                case ActualState.MediaEnded:
                    HasStreamingError = false;
                    Reconnect();
                    break;
                case ActualState.NotReady:
                case ActualState.NoAudioHardware:
                case ActualState.ConnectionError:
                    HasStreamingError = streamingSessionError == StreamingSessionError.Unknown;
                    Reconnect();
                    break;
                case ActualState.Connecting:
                    break;
                default:
                    Asserter.Fail("Unknown state: " + ActualState);
                    break;
            }
        }

        /// <summary>
        /// Ok reconnects the existing point with a URL reset, InDiscovery shows Connecting,
        /// NoContact shows no contact, and InMaintenance leaves the state alone. Any other status
        /// becomes ConnectionError, whose reconnect attempt Reconnect then skips because the status
        /// is not Ok.
        /// </summary>
        private async Task HandleConnectionStatusUpdatedAsync(ConnectionStatusChangedNotification connectionStatusChangedNotification)
        {
            connectionStatus = connectionStatusChangedNotification.NewStatus;
            switch (connectionStatus)
            {
                case ConnectionStatus.Ok:
                    {
                        // Connect does nothing when no connection point exists, so an Ok that
                        // arrives before any successful start has no effect.
                        await Task.Run(() => Connect(true));
                    }
                    break;
                case ConnectionStatus.InDiscovery:
                    {
                        ActualState = ActualState.Connecting;
                    }
                    break;
                case ConnectionStatus.NoContact:
                    {
                        ActualState = ActualState.NoContact;
                        break;
                    }
                case ConnectionStatus.InMaintenance:
                    {
                        break;
                    }
                default:
                    {
                        ActualState = ActualState.ConnectionError;
                    }
                    break;
            }
        }

        /// <summary>
        /// Called with syncRoot already held by StartLiveViewAsync; Monitor locks are re-entrant on
        /// the same thread, so the nested locks below still succeed. The point must be created
        /// first because StartListening and Connect both read connectionPoint.
        /// </summary>
        private void StartConnection(ILiveMediaConfiguration mediaConfiguration)
        {
            Log.Debug($"StartConnection called for {Camera}");
            CreateConnectionPoint(mediaConfiguration);
            CameraStatusControlViewModel.StartListening(connectionPoint);
            Connect();
        }

        private void CreateConnectionPoint(ILiveMediaConfiguration mediaConfiguration)
        {
            Log.Debug($"Creating connection point for {Camera}");
            var mediaServerInformation = new MediaServerInformation(
                Camera.SerialNumber,
                Camera.Credentials,
                Camera.VideoSourceIndex);
            // SetTransformationMatrix and UpdateDataRate are passed to the point as its video
            // information and data rate callbacks.
            var point = new LiveConnectionPoint(
                mediaServerInformation,
                Guid.NewGuid(),
                SetTransformationMatrix,
                UpdateDataRate,
                mediaConfiguration);
            // The new point is registered before it replaces the field, and an older point is
            // unregistered when it is replaced.
            streamingSessionService.RegisterConnectionPoint(point);

            lock (syncRoot)
            {
                if (connectionPoint != null)
                {
                    streamingSessionService.UnregisterConnectionPoint(connectionPoint);
                }

                connectionPoint = point;
            }
            Log.Debug($"Created connection point {point} for {Camera}");
        }

        /// <summary>
        /// Maps the incoming values by index to the WPF matrix: M11 = [0], M12 = [3], M21 = [1],
        /// M22 = [4], OffsetX = [6], OffsetY = [7]. Entries 2, 5 and 8 are unused, but at least
        /// eight entries are needed. For example, [1,0,0,0,1,0,0,0,1] gives Matrix.Identity.
        /// </summary>
        private void SetTransformationMatrix(VideoInformation videoInformation)
        {
            var transformationMatrix = videoInformation.VideoTransformationMatrix.ToList();
            VideoTransformationMatrix = new Matrix(transformationMatrix[0],
                transformationMatrix[3],
                transformationMatrix[1],
                transformationMatrix[4],
                transformationMatrix[6],
                transformationMatrix[7]);
        }

        /// <summary>
        /// Does nothing when no connection point exists. With resetConnectionUrl the property
        /// passes through null first, so a new URL equal to the old one still counts as a fresh
        /// assignment. Requesting Play is what makes IsStreamingEnabled read true.
        /// </summary>
        private void Connect(bool resetConnectionUrl = false)
        {
            lock (syncRoot)
            {
                var point = connectionPoint;
                if (point != null)
                {
                    log.Info($"Connecting live view for {Camera}");
                    if (resetConnectionUrl)
                    {
                        ConnectionUrl = null;
                    }

                    ConnectionUrl = urlBuilder.CreateLiveUrl(point.Identifier);
                    RequestedState = RequestedState.Play;
                }
            }
        }

        /// <summary>
        /// Retries only while the connection status is Ok and a cancellation source exists, that
        /// is, after a start and before a stop. It waits the interval given by the reconnection
        /// timer, then calls Connect with a URL reset. A cancellation from StopLiveView drops the
        /// retry silently through the empty Canceled handler.
        /// </summary>
        private void Reconnect()
        {
            if (connectionStatus != ConnectionStatus.Ok)
            {
                return;
            }
            CancellationToken cancellationToken;
            lock (syncRoot)
            {
                if (reconnectCancellation == null)
                {
                    Log.Warn("reconnectionCancellation is null while trying to reconnect");
                    return;
                }
                cancellationToken = reconnectCancellation.Token;
            }
            ReuseControl = true;
            Task.Delay(reconnectionTimer.NextReconnectionInterval(), cancellationToken)
                .Then(() => Connect(resetConnectionUrl: true))
                .Canceled(() => { });
        }
    }
}
