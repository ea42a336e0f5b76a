/*
 * Connects a video control to recorded playback from one camera and keeps that connection alive.
 * It builds a PlaybackConnectionPoint from the current recording clip, registers it with the
 * streaming session service and publishes a ConnectionUrl for the control. It then reacts to the
 * ActualState the control reports, to camera connection-status notifications, to power suspend and
 * resume, and to the playback service's shared play/pause/stop state. Reconnects wait for a delay
 * from the reconnection timer. Playback starts only after OnLoadedAsync has subscribed to these
 * sources and read the tilt orientation. The fields connectionPoint, reconnectCancellation and
 * isReconnecting are read and written under syncRoot.
 */
using Axis.Core.Contracts;
using Axis.Core;
using Telvonex.Dewarp;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.LensParam;
using CameraCompanion.Devices.TiltOrientations;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using Axis.Core.Logging;
using Axis.Core.Threading;
using AxisVideoElementLib;
using AxisVideoTransformLib;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using TiltOrientation = Telvonex.Dewarp.TiltOrientation;
using Camera = CameraCompanion.Cameras.Camera;
using TiltOrientations = CameraCompanion.Devices.TiltOrientations;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// View model for a single playback video element, either the main view or a thumbnail, bound
    /// to one camera whose recording clip can be swapped.
    /// </summary>
    internal class PlaybackVideoControlViewModel : ViewModelBase, IPlaybackVideoControlViewModel
    {
        readonly Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> viewModeCollectionViewModelProvider;
        readonly ILog log = Axis.Core.Logging.Log.Create();
        readonly IPlaybackService playbackService;
        readonly IStreamingSessionService streamingSessionService;
        readonly IUrlBuilder urlBuilder;
        readonly IReconnectionTimer reconnectionTimer;
        readonly IFrameRateLimitMainPlayback frameRateLimitMainPlayback;
        readonly IFrameRateLimitThumbnailPlayback frameRateLimitThumbnailPlayback;
        readonly ITimeSource timeSource;
        readonly ITiltOrientationCache tiltOrientationCache;
        readonly IHardwareDecodingSetting hardwareDecodingSetting;
        readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        readonly IConnectionStatusService connectionStatusService;
        readonly INativeImageHeightCache nativeImageHeightCache;
        readonly ILensProfileCache lensProfileCache;
        readonly IDeviceConnectionInfoCache connectionInfoCache;
        readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;
        /// <summary>
        /// Guards connectionPoint, reconnectCancellation and isReconnecting, which are touched both
        /// from property setters and from delayed reconnect continuations.
        /// </summary>
        readonly object syncRoot = new object();
        /// <summary>
        /// Serializes OnLoadedAsync and OnUnloadedAsync so a load and an unload cannot interleave
        /// their subscriptions or their playback start and stop.
        /// </summary>
        readonly AsyncLock asyncLock = new AsyncLock();
        readonly IPlaybackStatusControlViewModel statusControlViewModel;
        /// <summary>
        /// Example: ChangePosition(10s) adds 10s, so an incoming Position of 10s is dropped; a
        /// later incoming 11s clears the set and is applied.
        /// </summary>
        readonly HashSet<TimeSpan> recentPositionMoves = new HashSet<TimeSpan>(); // used to ignore incoming position changes that we just sent in (a ping-pong effect)
        const string PositionPropertyName = nameof(Position);
        /// <summary>
        /// Selects which frame-rate limit setting applies, the thumbnail one or the main playback
        /// one.
        /// </summary>
        readonly bool isPlaybackThumbnail;
        /// <summary>
        /// Seeded from the service in the constructor and then kept current by
        /// HandleConnectionStatusUpdated; Reconnect does nothing unless it is Ok.
        /// </summary>
        ConnectionStatus connectionStatus;
        TimeSpan position;
        /// <summary>
        /// Non-null between StartPlayback and StopPlayback; Connect and the SpeedRatio setter act
        /// only while it is set.
        /// </summary>
        PlaybackConnectionPoint connectionPoint;
        /// <summary>
        /// Created by each StartPlayback and cancelled by StopPlayback; while it is null, Reconnect
        /// ignores requests because there is no playback to restore.
        /// </summary>
        CancellationTokenSource reconnectCancellation;
        RecordingClip recordingClip;
        /// <summary>
        /// True while a delayed reconnect is pending, so repeated error states do not stack several
        /// delays.
        /// </summary>
        bool isReconnecting;
        /// <summary>
        /// Set only when Position is assigned from outside; while null, TimeSinceLastFrame is null.
        /// </summary>
        DateTime? lastTickUpdateTimestamp;
        IDisposable connectionStatusSubscription;

        public PlaybackVideoControlViewModel(PlaybackVideoParameters parameters,
                                             IPlaybackService playbackService,
                                             IStreamingSessionService streamingSessionService,
                                             IUrlBuilder urlBuilder,
                                             IReconnectionTimer reconnectionTimer,
                                             IFrameRateLimitMainPlayback frameRateLimitMainPlayback,
                                             IFrameRateLimitThumbnailPlayback frameRateLimitThumbnailPlayback,
                                             ITimeSource timeSource,
                                             ITiltOrientationCache tiltOrientationCache,
                                             IHardwareDecodingSetting hardwareDecodingSetting,
                                             IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
                                             IConnectionStatusService connectionStatusService,
                                             IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder,
                                             INativeImageHeightCache nativeImageHeightCache,
                                             ILensProfileCache lensProfileCache,
                                             IDeviceConnectionInfoCache connectionInfoCache,
                                             Func<ViewModeCollectionViewModelParameters, IViewModeCollectionViewModel> viewModeCollectionViewModelProvider)
        {
            Parameter.RequiresNotNull(parameters);

            this.playbackService = playbackService;
            this.streamingSessionService = streamingSessionService;
            this.urlBuilder = urlBuilder;
            this.reconnectionTimer = reconnectionTimer;
            this.frameRateLimitMainPlayback = frameRateLimitMainPlayback;
            this.frameRateLimitThumbnailPlayback = frameRateLimitThumbnailPlayback;
            this.timeSource = timeSource;
            this.tiltOrientationCache = tiltOrientationCache;
            this.hardwareDecodingSetting = hardwareDecodingSetting;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            this.connectionStatusService = connectionStatusService;
            this.viewModeCollectionViewModelProvider = viewModeCollectionViewModelProvider;
            this.nativeImageHeightCache = nativeImageHeightCache;
            this.lensProfileCache = lensProfileCache;
            this.connectionInfoCache = connectionInfoCache;
            this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;

            statusControlViewModel = parameters.StatusControlViewModel;
            Camera = parameters.Camera;
            recordingClip = parameters.RecordingClip;
            isPlaybackThumbnail = parameters.IsThumbnail;
            connectionStatus = connectionStatusService.GetStatus(Camera.SerialNumber);
        }

        public event EventHandler<EventArgs> PositionChanged;
        public event EventHandler<EventArgs> PlaybackEnded;

        public Camera Camera { get; }

        /// <summary>
        /// Every assignment runs ReportConnectionStatus, so a value set by the control can trigger
        /// a reconnect, a timer reset or PlaybackEnded.
        /// </summary>
        public ActualState ActualState
        {
            get => Get<ActualState>();
            set
            {
                Set(value);
                ReportConnectionStatus();
            }
        }

        public Uri ConnectionUrl
        {
            get => Get<Uri>();
            set => Set(value);
        }

        /// <summary>
        /// Setting this to true requests Stop and schedules a reconnect through CheckErrorState.
        /// </summary>
        public bool IsStreamError
        {
            get => Get<bool>();
            set
            {
                Set(value);
                CheckErrorState();
            }
        }

        public IDewarpingTransform DewarpTransform
        {
            get => Get<IDewarpingTransform>();
            set
            {
                // The old value is captured before Set so the change test below compares against
                // the previous transform.
                var oldValue = DewarpTransform;
                Set(value);

                if (!Equals(oldValue, value))
                {
                    // The previous view mode collection is disposed before it is replaced; a null
                    // transform leaves no collection.
                    ViewModeCollectionViewModel?.Dispose();
                    // NotifyAllPropertiesChanged is passed as a callback so that values derived
                    // from the collection, such as IsDewarpNavigationSupported, refresh when it
                    // reports a change.
                    ViewModeCollectionViewModel = value == null ? null : viewModeCollectionViewModelProvider(
                        new ViewModeCollectionViewModelParameters(
                            Camera.Id,
                            TiltOrientation,
                            value,
                            true,
                            viewModeAreaIdentityBuilder.ToGlobalIdentifier(Camera.Id),
                            NotifyAllPropertiesChanged));

                    // ViewModeCollectionViewModel has a plain private setter that raises no
                    // notification, so every property is re-announced after it changes.
                    NotifyAllPropertiesChanged();
                }
            }
        }

        public TimeSpan Position
        {
            get => position;
            set
            {
                // A value that matches a move just sent by ChangePosition is treated as its echo
                // and ignored, and the set is left intact.
                if (recentPositionMoves.Contains(value)) return;

                // Any other value means the control has moved on, so earlier moves no longer need
                // filtering.
                recentPositionMoves.Clear();

                position = value;
                // Records when the last external position update arrived, which feeds
                // TimeSinceLastFrame.
                lastTickUpdateTimestamp = timeSource.GetUtcTime();
                NotifyPositionChanged();
            }
        }

        /// <summary>
        /// Clip start time plus the relative offset; a Position of 90 seconds gives a moment 1
        /// minute 30 seconds after the recording start.
        /// </summary>
        public DateTime AbsolutePosition => recordingClip.RecordingStartTime + Position;

        public RequestedState RequestedState
        {
            get => Get<RequestedState>();
            set => Set(value);
        }

        public double SpeedRatio
        {
            get => Get<double>();
            set
            {
                // The live connection point is given the new limit before the speed itself is
                // stored, because GetCurrentFrameRateLimit is passed the incoming value and does
                // not read SpeedRatio.
                if (connectionPoint != null)
                {
                    connectionPoint.FrameRateLimit = GetCurrentFrameRateLimit(value);
                }

                Set(value);
            }
        }

        public int Volume
        {
            get => Get<int>();
            set => Set(value);
        }

        public bool HasAudio
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ReuseControl
        {
            get => Get<bool>();
            set => Set(value);
        }

        public H264QualityMode QualityMode
        {
            get => Get<H264QualityMode>();
            set => Set(value);
        }

        /// <summary>
        /// Connections through a tunnel are given NotApplicable in OnLoadedAsync, so dewarping is
        /// unsupported for them.
        /// </summary>
        public bool IsDewarpEffectSupported => TiltOrientation != TiltOrientation.NotApplicable;

        /// <summary>
        /// Navigation needs dewarp support, an existing view mode collection, and a single-view
        /// mode selected in it.
        /// </summary>
        public bool IsDewarpNavigationSupported => IsDewarpEffectSupported
                                                && ViewModeCollectionViewModel != null
                                                && ViewModeCollectionViewModel.IsSelectedViewModeSingleView;

        public DewarpData DewarpData
        {
            get => Get<DewarpData>();
            set => Set(value);
        }

        public bool DisableDewarpKeyboardCapturing => !IsDewarpEffectSupported;

        /// <summary>
        /// Digital PTZ is used whenever dewarp navigation is not available, including before a
        /// dewarp transform is set.
        /// </summary>
        public bool IsUsingDigitalPtz => !IsDewarpNavigationSupported;

        public TiltOrientation TiltOrientation
        {
            get => Get<TiltOrientation>();
            set
            {
                Set(value);
                // Several computed properties depend on the orientation, so all properties are
                // re-announced.
                NotifyAllPropertiesChanged();
            }
        }

        public Vector3D LensProfile
        {
            get { return Get<Vector3D>(); }
            set { Set(value); }
        }

        public int NativeImageHeight
        {
            get => Get<int>();
            set => Set(value);
        }

        public IViewModeCollectionViewModel ViewModeCollectionViewModel { get; private set; }

        /// <summary>
        /// Hardware decoding counts as enabled only when both the higher-quality preference and the
        /// hardware decoding setting are on.
        /// </summary>
        public bool IsHardwareDecodingEnabled => preferHigherQualityVideoSetting.Value && hardwareDecodingSetting.Value.IsEnabled;

        /// <summary>
        /// Adapter 0 is reported whenever hardware decoding is not enabled.
        /// </summary>
        public uint AdapterId => IsHardwareDecodingEnabled ? hardwareDecodingSetting.Value.AdapterId : 0;

        /// <summary>
        /// Lifted DateTime subtraction yields null until the first external Position update.
        /// </summary>
        public TimeSpan? TimeSinceLastFrame => timeSource.GetUtcTime() - lastTickUpdateTimestamp;

        public bool IsPlayingRecording(RecordingClip otherRecordingClip)
        {
            // Only a paused or playing control counts as showing a recording; any other state
            // returns false whatever the clip.
            if (ActualState != ActualState.Paused && ActualState != ActualState.Playing) return false;

            return otherRecordingClip.RecordingId == recordingClip.RecordingId;
        }

        public void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition)
        {
            Parameter.RequiresNotNull(newRecordingClip, nameof(newRecordingClip));
            log.Info("Change recording clip. RecordingId {0}, Position {1}", newRecordingClip.RecordingId, newPosition);

            // The clip is replaced first because StartPlayback reads recordingClip to build the
            // new configuration and connection point.
            recordingClip = newRecordingClip;

            PlaybackConnectionPoint localConnectionPoint;

            // A snapshot taken under the lock decides whether playback is active right now.
            lock (syncRoot)
            {
                localConnectionPoint = connectionPoint;
            }

            if (localConnectionPoint != null)
            {
                // Stop, reposition, then start: StartPlayback and Connect read Position, so the
                // new position must be in place before the new connection point and URL are built.
                StopPlayback();

                ChangePosition(newPosition);

                StartPlayback();
            }
            else
            {
                // With no active connection only the position is updated; the next StartPlayback
                // picks it up.
                ChangePosition(newPosition);
            }
        }

        public void ChangePosition(TimeSpan newPosition)
        {
            // Marks the move so the control echoing the same value back through the Position
            // setter is ignored.
            recentPositionMoves.Add(newPosition);
            // The field is written directly, so lastTickUpdateTimestamp is not refreshed by
            // internal moves.
            position = newPosition;
            NotifyPositionChanged();
        }

        public override async Task OnLoadedAsync()
        {
            DeviceConnectionInfo connectionInfo;
            using (await asyncLock.LockAsync(CancellationToken.None))
            {
                await base.OnLoadedAsync();

                // Connection info decides below whether the camera is reached through a tunnel.
                connectionInfo = await connectionInfoCache.GetAsync(Camera.Device);
                // Status notifications are filtered by the tunnel's serial number when a tunnel
                // exists, otherwise by the camera's own serial number.
                connectionStatusSubscription = connectionStatusService.ConnectionStatusChanged
                                                                      .Where(status => status.SerialNumber == (connectionInfo.Tunnel?.SerialNumber ?? Camera.SerialNumber))
                                                                      .Subscribe(HandleConnectionStatusUpdated);

                log.Debug("Loaded");

                playbackService.CurrentStateChanged += PlaybackStateChanged;
                SystemEvents.PowerModeChanged += PowerModeChanged;

                // Tunneled connections skip the tilt orientation lookup and use NotApplicable,
                // which turns dewarping off.
                var tiltOrientation = connectionInfo.Tunnel != null
                    ? TiltOrientations.TiltOrientation.NotApplicable
                    : await tiltOrientationCache.GetTiltOrientationAsync(Camera.Id);
                TiltOrientation = ConvertTiltOrientation(tiltOrientation);

                // Image height and lens profile are fetched only for cameras that support the
                // dewarp effect.
                if (IsDewarpEffectSupported)
                {
                    var nativeHeight = await nativeImageHeightCache.GetNativeImageHeightAsync(Camera.SerialNumber);
                    NativeImageHeight = nativeHeight;

                    var lensProfile = await lensProfileCache.GetLensProfilesAsync(Camera.SerialNumber);
                    LensProfile = lensProfile;
                }

                // Playback starts last, after the handlers are attached and the dewarp data is
                // loaded.
                StartPlayback();
            }
        }

        public override async Task OnUnloadedAsync()
        {
            using (await asyncLock.LockAsync(CancellationToken.None))
            {
                await base.OnUnloadedAsync();
                // The status subscription is disposed early so that a notification arriving during
                // unload cannot restart playback.
                connectionStatusSubscription?.Dispose();

                ViewModeCollectionViewModel?.Dispose();

                log.Debug("Unloaded");

                playbackService.CurrentStateChanged -= PlaybackStateChanged;
                SystemEvents.PowerModeChanged -= PowerModeChanged;

                // Stopping cancels any pending reconnect and schedules unregistration of the
                // connection point.
                StopPlayback();
            }

            // Unloaded is raised after the lock is released.
            OnUnloaded(EventArgs.Empty);
        }

        public event EventHandler<EventArgs> Unloaded;

        protected virtual void OnUnloaded(EventArgs e)
        {
            Unloaded?.Invoke(this, e);
        }

        protected virtual void OnPositionChanged(EventArgs e)
        {
            PositionChanged?.Invoke(this, e);
        }

        protected virtual void OnPlaybackEnded(EventArgs e)
        {
            PlaybackEnded?.Invoke(this, e);
        }

        /// <summary>
        /// Maps the device cache's orientation to the dewarp library's orientation; any value other
        /// than Ceiling, Desk or Wall becomes NotApplicable.
        /// </summary>
        static TiltOrientation ConvertTiltOrientation(TiltOrientations.TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientations.TiltOrientation.Ceiling:
                    return TiltOrientation.Ceiling;
                case TiltOrientations.TiltOrientation.Desk:
                    return TiltOrientation.Desk;
                case TiltOrientations.TiltOrientation.Wall:
                    return TiltOrientation.Wall;
                default:
                    return TiltOrientation.NotApplicable;
            }
        }

        /// <summary>
        /// Raises both the property notification for Position and the dedicated PositionChanged
        /// event.
        /// </summary>
        void NotifyPositionChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(PositionPropertyName));
            OnPositionChanged(EventArgs.Empty);
        }

        void ReportConnectionStatus()
        {
            // While a stream error is flagged, CheckErrorState has already requested a reconnect,
            // so state reports are ignored.
            if (IsStreamError) return;

            log.Debug("Connection status reported: {0} HasStreamingSessionError: {1}", ActualState, statusControlViewModel.HasStreamingSessionError);

            // Stable states reset the reconnect backoff, error states schedule a reconnect, and
            // MediaEnded raises PlaybackEnded.
            switch (ActualState)
            {
                case ActualState.Stopped:
                case ActualState.Paused:
                case ActualState.Playing:
                    reconnectionTimer.Reset();
                    break;

                case ActualState.NotReady:
                case ActualState.DecoderError:
                case ActualState.RenderingError:
                case ActualState.MediaComponentError:
                case ActualState.NoAudioHardware:
                case ActualState.ConnectionError:
                    Reconnect();
                    break;

                case ActualState.MediaEnded:
                    OnPlaybackEnded(EventArgs.Empty);
                    break;

                case ActualState.None:
                case ActualState.Connecting:
                case ActualState.NoContact:
                    break;

                default:
                    // Any state not listed above throws rather than being silently ignored.
                    throw Asserter.FailException($"Unknown state: {ActualState.ToString()}");
            }
        }

        void HandleConnectionStatusUpdated(ConnectionStatusChangedNotification notification)
        {
            // Stored before the switch so that a Reconnect reached through the ActualState setter
            // sees the new status. Example: in the default case ConnectionError is set,
            // ReportConnectionStatus calls Reconnect, and Reconnect returns at once because the
            // status is not Ok.
            connectionStatus = notification.NewStatus;
            var serialNumber = notification.SerialNumber;

            switch (connectionStatus)
            {
                case ConnectionStatus.NoContact:
                    log.Info($"No contact for {serialNumber}, pausing playback on camera: {Camera}");
                    // Playback is stopped before the state changes; NoContact falls into the no-op
                    // group of ReportConnectionStatus, so no reconnect follows.
                    StopPlayback();
                    ActualState = ActualState.NoContact;
                    break;

                case ConnectionStatus.InMaintenance:
                case ConnectionStatus.InDiscovery:
                    log.Info($"{serialNumber} in discovery or maintenance. Actual state set to connecting {Camera}");
                    ActualState = ActualState.Connecting;
                    break;

                case ConnectionStatus.Ok:
                    log.Info($"OK connection for {serialNumber}. Starting playback on camera: {Camera}");
                    // Any existing connection point is stopped before StartPlayback builds a new
                    // one.
                    StopPlayback();
                    StartPlayback();
                    break;

                default:
                    log.Info($"Setting actual state to connection error on camera: {Camera}");
                    ActualState = ActualState.ConnectionError;
                    break;
            }
        }

        void StartPlayback()
        {
            // Identifies the media server by the camera's serial number, credentials and video
            // source index.
            MediaServerInformation mediaServerInformation = new MediaServerInformation(Camera.SerialNumber,
                Camera.Credentials,
                Camera.VideoSourceIndex);

            // Example: a clip from 10:00 to 10:20 has a duration of 20 minutes.
            TimeSpan duration = recordingClip.RecordingStopTime - recordingClip.RecordingStartTime;

            // The two lambdas read AbsolutePosition and SpeedRatio each time they run, not just
            // once when the configuration is built.
            var playbackConfiguration = new PlaybackConfiguration(recordingClip.RecordingId,
                recordingClip.RecordingStartTime,
                duration,
                Position,
                () => AbsolutePosition,
                () => SpeedRatio);

            // A fresh Guid per start gives each connection point its own identifier, which Connect
            // uses to build the playback URL.
            var playbackConnectionPoint = new PlaybackConnectionPoint(mediaServerInformation,
                Guid.NewGuid(),
                _ => { },
                playbackConfiguration,
                GetCurrentFrameRateLimit(SpeedRatio),
                recordingClip.Recording.FrameRate);

            // The status view model is attached to the new connection point, and StopPlayback
            // detaches it.
            statusControlViewModel.StartListening(playbackConnectionPoint);

            streamingSessionService.RegisterConnectionPoint(playbackConnectionPoint);
            log.Debug("Starting playback for camera: {0}, with ConnectionPoint: {1}, isPlaybackThumbnail = {2}", Camera, playbackConnectionPoint, isPlaybackThumbnail);

            // The cancellation source and connection point are published together under the lock,
            // so Reconnect and StopPlayback see a consistent pair.
            lock (syncRoot)
            {
                reconnectCancellation = new CancellationTokenSource();
                connectionPoint = playbackConnectionPoint;
            }

            Connect();
        }

        double GetCurrentFrameRateLimit(double speedRate)
        {
            var currentFrameRate = isPlaybackThumbnail ? frameRateLimitThumbnailPlayback.Value : frameRateLimitMainPlayback.Value;
            // Example: a limit of 30 at speed 2 gives 15; a speed of zero or below leaves the
            // limit at 30.
            return speedRate > 0 ? currentFrameRate / speedRate : currentFrameRate;
        }

        void StopPlayback()
        {
            PlaybackConnectionPoint localConnectionPoint;
            log.Debug("Stopping playback for camera: {0}, with ConnectionPoint: {1}, isPlaybackThumbnail = {2}", Camera, connectionPoint, isPlaybackThumbnail);

            lock (syncRoot)
            {
                // Cancelling makes a pending reconnect delay take its Canceled branch, which
                // clears isReconnecting without connecting.
                if (reconnectCancellation != null)
                {
                    reconnectCancellation.Cancel();
                    reconnectCancellation = null;
                }

                localConnectionPoint = connectionPoint;
                connectionPoint = null;
            }

            // Clearing the URL detaches the control from the old stream at once.
            ConnectionUrl = null;

            if (localConnectionPoint != null)
            {
                statusControlViewModel.StopListening();
                // Unregistration is delayed five seconds, and an ObjectDisposedException at that
                // point is only logged at debug level.
                TaskBuilder.Delay(TimeSpan.FromSeconds(5), CancellationToken.None)
                           .Then(() => streamingSessionService.UnregisterConnectionPoint(localConnectionPoint))
                           .Catch()
                           .Exception<ObjectDisposedException>(e => log.Debug("Application probably closing when calling UnregisterConnectionPoint: {0}", e))
                           .FailOnFaulted();
            }
        }

        void Connect()
        {
            lock (syncRoot)
            {
                var localConnectionPoint = connectionPoint;
                if (localConnectionPoint != null)
                {
                    log.Debug("Before connecting playback. Old URL: {0}", ConnectionUrl);
                    // The URL is cleared and RequestedState passes through NoChange before the new
                    // values are assigned, so each property changes even if the new value matches
                    // the old one.
                    ConnectionUrl = null;
                    RequestedState = RequestedState.NoChange;
                    // The requested state follows the shared playback service: Play if it is
                    // playing, otherwise Pause.
                    RequestedState = playbackService.CurrentState == PlaybackState.Playing ? RequestedState.Play : RequestedState.Pause;
                    // The URL combines the connection point's identifier with the current relative
                    // position, so reconnecting resumes where playback was.
                    ConnectionUrl = urlBuilder.CreatePlaybackUrl(localConnectionPoint.Identifier, Position);
                    log.Info("Connecting playback with new URL: {0}", ConnectionUrl);
                }
            }
        }

        void Reconnect()
        {
            // Reconnecting is pointless while the camera itself is unreachable; an Ok status
            // notification restarts playback instead.
            if (connectionStatus != ConnectionStatus.Ok)
            {
                log.Info($"Connection status is not Ok. Ignoring playback reconnect on: {Camera}");
                return;
            }

            CancellationTokenSource localReconnectCancellation;
            lock (syncRoot)
            {
                // A null cancellation source means playback is stopped; an active reconnect means
                // one is already queued.
                if ((reconnectCancellation == null) || isReconnecting)
                {
                    log.Debug("Ignoring reconnect request. Is reconnecting: {0}", isReconnecting);
                    return;
                }

                isReconnecting = true;
                localReconnectCancellation = reconnectCancellation;
            }

            // The delay comes from the reconnection timer, which ReportConnectionStatus resets
            // once a stable state is reached.
            TaskBuilder.Delay(reconnectionTimer.NextReconnectionInterval(), localReconnectCancellation.Token)
                       .Then(() =>
                       {
                           lock (syncRoot)
                           {
                               isReconnecting = false;
                           }

                           // Connect runs after the flag is cleared and does nothing itself if
                           // playback was stopped in the meantime.
                           Connect();
                       })
                       .Canceled(() =>
                       {
                           // On cancellation the flag is cleared so a later StartPlayback can
                           // reconnect again.
                           lock (syncRoot)
                           {
                               isReconnecting = false;
                           }
                       })
                       .FailOnFaulted();
        }

        void CheckErrorState()
        {
            if (IsStreamError)
            {
                log.Warn($"Stream error reported on camera: {Camera}");
                // The control is asked to stop before the delayed reconnect supplies a new URL.
                RequestedState = RequestedState.Stop;
                Reconnect();
            }
        }

        void PlaybackStateChanged(object sender, EventArgs e)
        {
            // Mirrors the shared playback service state into this control's requested state; an
            // unexpected state fails an assertion.
            switch (playbackService.CurrentState)
            {
                case PlaybackState.Stopped:
                    RequestedState = RequestedState.Stop;
                    break;

                case PlaybackState.Playing:
                    RequestedState = RequestedState.Play;
                    break;

                case PlaybackState.Paused:
                    RequestedState = RequestedState.Pause;
                    break;

                default:
                    Asserter.Fail("Unknown state: " + playbackService.CurrentState.ToString());
                    break;
            }
        }

        void PowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
        {
            // Playback is stopped on suspend and rebuilt on resume; other power mode changes are
            // ignored.
            if (eventArgs.Mode == PowerModes.Suspend)
            {
                StopPlayback();
            }
            else if (eventArgs.Mode == PowerModes.Resume)
            {
                StartPlayback();
            }
        }
    }
}
