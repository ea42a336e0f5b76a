/*
 * A WPF control that wraps the XAML-declared videoElement and exposes its settings and playback
 * state as dependency properties, forwarding most changes straight to the element. Setting
 * ConnectionUrl starts an asynchronous open through BeginOpen; VideoOpened then applies any
 * pending RequestedState, marks the control connected and pulses IsVideoStreamOpened, which
 * fetches the COM dewarping transform. Play, pause, stop and seek requests only reach the element
 * once isConnected is true, so requests made earlier stay pending until the open completes.
 * Position flows both ways: external writes seek the element, while a timer and the pause/stop
 * paths copy the element's position back, with ignorePositionUpdates preventing a seek loop. Open
 * failures are mapped to an ActualState by the injected exception handler, and failures for a URL
 * that has since been replaced are ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using AxisVideoElementLib;
using AxisVideoTransformLib;
using CameraCompanion.Media.Video.Private;
using Common.DependencyInjection;
using Common.Settings;

namespace CameraCompanion.Media.Video
{
    public partial class VideoControl
    {
        /// <summary>
        /// Acts as a one-shot command: its change callback runs ChangeVideoState, which resets the
        /// value to NoChange after acting, so the same state can be requested again later.
        /// </summary>
        private static readonly DependencyProperty RequestedStateProperty =
            DependencyProperty.Register("RequestedState",
                typeof(RequestedState),
                typeof(VideoControl),
                new PropertyMetadata(RequestedStatePropertyChanged));

        /// <summary>
        /// Pushed into videoElement.UseDewarpingTransform by its callback; OpenVideo refreshes this
        /// property's binding before every open.
        /// </summary>
        private static readonly DependencyProperty IsDewarpSupportedProperty =
            DependencyProperty.Register("IsDewarpSupported",
                typeof(bool),
                typeof(VideoControl),
                new PropertyMetadata(IsDewarpSupportedPropertyChanged));

        /// <summary>
        /// Has no callback; it is written by OpenVideo, HandleErrorState, VideoElementStateChanged
        /// and VideoElementMediaEnded.
        /// </summary>
        private static readonly DependencyProperty ActualStateProperty =
            DependencyProperty.Register("ActualState",
                typeof(ActualState),
                typeof(VideoControl));

        /// <summary>
        /// Defaults to null. Setting it to null disconnects; a non-null value opens the stream only
        /// if the control is already loaded and presented, and otherwise VideoControlLoaded opens
        /// it later.
        /// </summary>
        private static readonly DependencyProperty ConnectionUrlProperty =
            DependencyProperty.Register("ConnectionUrl",
                typeof(Uri),
                typeof(VideoControl),
                new PropertyMetadata(
                    null, ConnectionUrlPropertyChanged));

        /// <summary>
        /// Defaults to Both and has no change callback.
        /// </summary>
        private static readonly DependencyProperty StretchDirectionProperty =
            DependencyProperty.Register("StretchDirection",
                typeof(StretchDirection),
                typeof(VideoControl),
                new PropertyMetadata(StretchDirection.Both));

        /// <summary>
        /// Written from two directions: external writes seek the element when connected, and
        /// UpdatePosition writes the element's position back while ignorePositionUpdates suppresses
        /// the seek.
        /// </summary>
        private static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position",
                typeof(TimeSpan),
                typeof(VideoControl),
                new PropertyMetadata(PositionPropertyChanged));

        /// <summary>
        /// When null, VideoElementStateChanged never enables the position timer, so Position only
        /// changes on pause, stop or external writes.
        /// </summary>
        private static readonly DependencyProperty PositionUpdateIntervalProperty =
            DependencyProperty.Register("PositionUpdateInterval",
                typeof(TimeSpan?),
                typeof(VideoControl));

        /// <summary>
        /// Set to true by a compressed-transport graph error and cleared at the start of every
        /// OpenVideo.
        /// </summary>
        private static readonly DependencyProperty IsStreamErrorProperty =
            DependencyProperty.Register("IsStreamError",
                typeof(bool),
                typeof(VideoControl),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Any change re-evaluates SetDisconnectedState, so turning it off while ConnectionUrl is
        /// null marks the control disconnected.
        /// </summary>
        private static readonly DependencyProperty ReuseControlProperty =
            DependencyProperty.Register("ReuseControl", 
                typeof(bool), 
                typeof(VideoControl), 
                new PropertyMetadata(ReuseControlPropertyChanged));

        /// <summary>
        /// Forwarded immediately only while playing; otherwise it is applied when Play is requested
        /// or the stream finishes opening.
        /// </summary>
        private static readonly DependencyProperty SpeedRatioProperty =
            DependencyProperty.Register("SpeedRatio",
                typeof(double),
                typeof(VideoControl),
                new PropertyMetadata(SpeedRatioPropertyChanged));

        /// <summary>
        /// The default of -1 is never pushed to the element, because property callbacks run only
        /// when the value changes.
        /// </summary>
        private static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume",
                typeof(int),
                typeof(VideoControl),
                new PropertyMetadata(-1, VolumePropertyChanged));

        private static readonly DependencyProperty QualityModeProperty =
            DependencyProperty.Register("QualityMode",
                typeof(H264QualityMode),
                typeof(VideoControl),
                new PropertyMetadata(QualityModeChanged));

        private static readonly DependencyProperty UseHardwareDecodingProperty =
            DependencyProperty.Register("UseHardwareDecoding",
                typeof(bool),
                typeof(VideoControl),
                new PropertyMetadata(UseHardwareDecodingPropertyChanged));

        private static readonly DependencyProperty AdapterIdProperty =
            DependencyProperty.Register("AdapterId",
                typeof(uint),
                typeof(VideoControl),
                new PropertyMetadata(AdapterIdPropertyChanged));

        /// <summary>
        /// Holds the COM object obtained in VideoStreamOpenedChanged; ReleaseDewarpTransform
        /// releases it with Marshal.ReleaseComObject.
        /// </summary>
        private static readonly DependencyProperty DewarpTransformProperty =
            DependencyProperty.Register("DewarpTransform",
                typeof(IDewarpingTransform),
                typeof(VideoControl),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Copied from the element once, after a successful open in VideoOpened.
        /// </summary>
        private static readonly DependencyProperty HasAudioProperty =
            DependencyProperty.Register("HasAudio",
                typeof(bool),
                typeof(VideoControl));
        
        /// <summary>
        /// Starts at 0 by 0 and is refreshed from the element's natural size on each SizeChanged
        /// while loaded.
        /// </summary>
        private static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", 
                typeof(Size),
                typeof(VideoControl),
                new PropertyMetadata(
                    new Size(0, 0)));

        /// <summary>
        /// Used as a pulse: the callback acts only on a change to true, and the CLR setter
        /// immediately resets it to false.
        /// </summary>
        private static readonly DependencyProperty IsVideoStreamOpenedProperty =
            DependencyProperty.Register("IsVideoStreamOpened", 
                typeof(bool), 
                typeof(VideoControl), 
                new FrameworkPropertyMetadata(VideoStreamOpenedChanged));

        /// <summary>
        /// Assigned to the element in the constructor, before any stream is opened.
        /// </summary>
        private const int DewarpOutputHeight = 768;
        private readonly ILog log = Log.Create();

        private readonly DispatcherTimer positionUpdateTimer;
        private readonly IVideoExceptionHandler videoExceptionHandler;
        private readonly IForceSoftwareRenderingSetting forceSoftwareRenderingSetting;
        /// <summary>
        /// True only between a successful EndOpen and the next close or reopen; it gates
        /// ChangeVideoState, seeking and enabling the position timer.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Raised only while UpdatePosition copies the element's position into Position, so that
        /// write does not seek the element back to where it already is.
        /// </summary>
        private bool ignorePositionUpdates;
        /// <summary>
        /// Set only by SetDisconnectedState and never reset in this class, so once true every later
        /// Disconnect clears DataContext.
        /// </summary>
        private bool isDisconnected;

        public VideoControl()
        {
            // InitializeComponent creates videoElement, so it must run before any of the element
            // settings below.
            InitializeComponent();
            videoElement.DewarpOutputHeight = DewarpOutputHeight;
            forceSoftwareRenderingSetting = ServiceResolver.Resolve<IForceSoftwareRenderingSetting>();
            // The setting is read once per instance, so a change to it affects only controls
            // created afterwards.
            Log.Info("Force software rendering to {0}", forceSoftwareRenderingSetting.Value);
            videoElement.ForceSoftwareRendering = forceSoftwareRenderingSetting.Value;
            // Reads the static flag, so once any instance has hit a NoAudioHardware error, every
            // control created later starts with audio rendering off.
            videoElement.RenderAudio = !ForceNoAudioHardware;
            // The timer is created here but only gets its Tick handler in VideoControlLoaded.
            positionUpdateTimer = new DispatcherTimer();
            videoExceptionHandler = ServiceResolver.Resolve<IVideoExceptionHandler>();
        }
       
        public IDewarpingTransform DewarpTransform
        {
            get
            {
                return (IDewarpingTransform)GetValue(DewarpTransformProperty);
            }
            set
            {
                SetValue(DewarpTransformProperty, value);
            }
        }

        /// <summary>
        /// Shared by all instances; HandleErrorState sets it on a NoAudioHardware error and the
        /// constructor reads it.
        /// </summary>
        public static bool ForceNoAudioHardware { get; set; }

        public bool UseHardwareDecoding
        {
            get
            {
                return (bool)GetValue(UseHardwareDecodingProperty);
            }
            set
            {
                SetValue(UseHardwareDecodingProperty, value);
            }
        }

        public uint AdapterId
        {
            get
            {
                return (uint)GetValue(AdapterIdProperty);
            }
            set
            {
                SetValue(AdapterIdProperty, value);
            }
        }

        /// <summary>
        /// Not a dependency property: reads and writes pass straight through to the element, so it
        /// cannot be bound or animated.
        /// </summary>
        public RenderHardwareStrategy RenderHardwareStrategy
        {
            get 
            { 
                return videoElement.SelectedRenderHardwareStrategy; 
            }
            set 
            { 
                videoElement.SelectRenderHardwareStrategy(value); 
            }
        }

        public bool IsDewarpSupported
        {
            get
            {
                return (bool)GetValue(IsDewarpSupportedProperty);
            }
            set
            {
                SetValue(IsDewarpSupportedProperty, value);
            }
        }

        public RequestedState RequestedState
        {
            get
            {
                return (RequestedState)GetValue(RequestedStateProperty);
            }
            set
            {
                SetValue(RequestedStateProperty, value);
            }
        }

        public ActualState ActualState
        {
            get
            {
                return (ActualState)GetValue(ActualStateProperty);
            }
            set
            {
                SetValue(ActualStateProperty, value);
            }
        }

        public bool IsStreamError
        {
            get
            {
                return (bool)GetValue(IsStreamErrorProperty);
            }
            set
            {
                SetValue(IsStreamErrorProperty, value);
            }
        }

        public Uri ConnectionUrl
        {
            get
            {
                return (Uri)GetValue(ConnectionUrlProperty);
            }
            set
            {
                SetValue(ConnectionUrlProperty, value);
            }
        }

        public StretchDirection StretchDirection
        {
            get
            {
                return (StretchDirection)GetValue(StretchDirectionProperty);
            }
            set
            {
                SetValue(StretchDirectionProperty, value);
            }
        }

        public TimeSpan Position
        {
            get
            {
                return (TimeSpan)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }

        public TimeSpan? PositionUpdateInterval
        {
            get
            {
                return (TimeSpan?)GetValue(PositionUpdateIntervalProperty);
            }
            set
            {
                SetValue(PositionUpdateIntervalProperty, value);
            }
        }

        public double SpeedRatio
        {
            get
            {
                return (double)GetValue(SpeedRatioProperty);
            }
            set
            {
                SetValue(SpeedRatioProperty, value);
            }
        }

        public int Volume
        {
            get
            {
                return (int)GetValue(VolumeProperty);
            }
            set
            {
                SetValue(VolumeProperty, value);
            }
        }

        public H264QualityMode QualityMode
        {
            get
            {
                return (H264QualityMode)GetValue(QualityModeProperty);
            }
            set
            {
                SetValue(QualityModeProperty, value);
            }
        }

        public bool HasAudio
        {
            get
            {
                return (bool)GetValue(HasAudioProperty);
            }
            set
            {
                SetValue(HasAudioProperty, value);
            }
        }

        public bool ReuseControl
        {
            get
            {
                return (bool)GetValue(ReuseControlProperty);
            }
            set
            {
                SetValue(ReuseControlProperty, value);
            }
        }

        public double NaturalHeight
        {
            get
            {
                return videoElement.NaturalHeight;
            }
        }

        public double NaturalWidth
        {
            get
            {
                return videoElement.NaturalWidth;
            }
        }

        public Size Resolution
        {
            get 
            { 
                return (Size)GetValue(ResolutionProperty);
            }
            set
            {
                SetValue(ResolutionProperty, value);
            }
        }

        public bool IsVideoStreamOpened
        {
            get
            {
                return (bool)GetValue(IsVideoStreamOpenedProperty);
            }
            set
            {
                SetValue(IsVideoStreamOpenedProperty, value);
                // Resetting to false right after the change to true lets the callback fire again
                // on the next true assignment. A binding or a direct SetValue bypasses this CLR
                // setter and leaves the value true, so later true writes would not fire the
                // callback again.
                if (value)
                {
                    IsVideoStreamOpened = false;
                }
            }
        }

        /// <summary>
        /// Gives callers a delegate that asks the element for a transform on each call, independent
        /// of the DewarpTransform property.
        /// </summary>
        public Func<IDewarpingTransform> GetDewarpingTransformFunc
        {
            get 
            { 
                return GetDewarpingTransform; 
            }
        }

        /// <summary>
        /// Returns null when dewarping is off or the element hands back a null pointer; otherwise
        /// it wraps the IUnknown pointer and casts with "as", so an object not implementing
        /// IDewarpingTransform also yields null.
        /// </summary>
        private IDewarpingTransform GetDewarpingTransform()
        {
            if (!videoElement.UseDewarpingTransform)
            {
                return null;
            }

            var pUnknown = videoElement.GetDewarpingTransform();
            if (pUnknown == IntPtr.Zero)
            {
                Log.Warn("AVE was unable to provide a dewarping transform.");
                return null;
            }

            return Marshal.GetObjectForIUnknown(pUnknown) as IDewarpingTransform;
        }

        /// <summary>
        /// Volume 0 sets the volume and mutes; any other value, for example 50, sets that volume
        /// and unmutes.
        /// </summary>
        private static void VolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (VideoControl)d;
            var volume = (int)e.NewValue;
            control.videoElement.Volume = volume;
            control.videoElement.IsMuted = volume == 0;
        }

        private static void IsDewarpSupportedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var isDewarpSupported = (bool)e.NewValue;
            ((VideoControl)d).videoElement.UseDewarpingTransform = isDewarpSupported;
            Log.Info("Is dewarp supported changed to: {0}", isDewarpSupported);
        }

        private static void QualityModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.AxisH264QualityMode = (H264QualityMode)e.NewValue;
        }

        /// <summary>
        /// Example: setting 2.0 while paused is not forwarded here; the value is pushed to the
        /// element just before the next Play in ChangeVideoState or VideoOpened.
        /// </summary>
        private static void SpeedRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (VideoControl)d;
            var speedRatio = (double)e.NewValue;

            if (control.ActualState == ActualState.Playing)
            {
                control.log.Debug("Speed ratio changed to {0}", speedRatio);
                control.videoElement.SpeedRatio = speedRatio;
            }
        }

        private static void AdapterIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.AdapterId = (uint)e.NewValue;
        }

        private static void UseHardwareDecodingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.UseHardwareDecoding = (bool)e.NewValue;
        }

        private static void RequestedStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).ChangeVideoState();
        }

        /// <summary>
        /// A non-null URL set while the control is not loaded or has no presentation source is only
        /// stored; VideoControlLoaded picks it up later.
        /// </summary>
        private static void ConnectionUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Log.Debug("ConnectionURL changed from {0} to {1}", e.OldValue, e.NewValue);

            var control = (VideoControl)d;

            if (e.NewValue == null)
            {
                control.Disconnect();
            }
            else
            {
                if (control.IsControlReady())
                {
                    control.ConnectionUrlChanged((Uri)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Re-evaluates whether the control counts as disconnected, using the new ReuseControl
        /// value and the current ConnectionUrl.
        /// </summary>
        private static void ReuseControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).SetDisconnectedState();
        }

        /// <summary>
        /// Both conditions must hold: with ReuseControl on, or with a URL still set, the flag is
        /// left unchanged.
        /// </summary>
        private void SetDisconnectedState()
        {
            if (!ReuseControl && ConnectionUrl == null)
            {
                Log.Info("Disconnecting");
                isDisconnected = true;
            }
        }
        /// <summary>
        /// Clearing isConnected first holds play, pause, stop and seek requests until VideoOpened
        /// confirms the new stream.
        /// </summary>
        private void ConnectionUrlChanged(Uri newConnectionUrl)
        {
            isConnected = false;
            OpenVideo(newConnectionUrl);
        }

        private static void PositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).SetVideoElementPosition();
        }

        /// <summary>
        /// Requests made while not connected are left in RequestedState and applied by VideoOpened
        /// instead. The final reset to NoChange re-enters this method through the property
        /// callback, which then returns at once because NoChange is ignored.
        /// </summary>
        private void ChangeVideoState()
        {
            if (isConnected && RequestedState != RequestedState.NoChange)
            {
                switch (RequestedState)
                {
                    case RequestedState.Play:
                        log.Info("Play");
                        // Speed changes made while not playing were not forwarded, so the current
                        // ratio is applied before starting.
                        videoElement.SpeedRatio = SpeedRatio;
                        videoElement.Play();
                        break;
                    case RequestedState.Pause:
                        log.Info("Pause");
                        videoElement.Pause();
                        // Stopping the timer and taking one final snapshot leaves Position
                        // matching where the element actually paused or stopped.
                        positionUpdateTimer.IsEnabled = false;
                        UpdatePosition();
                        break;
                    case RequestedState.Stop:
                        log.Info("Stop");
                        videoElement.Stop();
                        positionUpdateTimer.IsEnabled = false;
                        UpdatePosition();
                        break;
                    default:
                        Asserter.Fail("Unknown state: " + RequestedState.ToString());
                        break;
                }
                RequestedState = RequestedState.NoChange;
            }
        }

        /// <summary>
        /// Requires the control to be loaded and attached to a presentation source, such as a
        /// window.
        /// </summary>
        private bool IsControlReady()
        {
            return IsLoaded && PresentationSource.FromVisual(this) != null;
        }

        private void OpenVideo(Uri requestedUrl)
        {
            // Re-reads the bound dewarp flag from its source so the callback updates the element's
            // dewarping setting before the new stream opens.
            GetBindingExpression(IsDewarpSupportedProperty)?.UpdateTarget();

            // The original Uri travels as the async state so the completion and error paths can
            // compare it with the current ConnectionUrl.
            var absoluteUri = requestedUrl.AbsoluteUri;
            log.Info("Open video. Url: {0}", absoluteUri);
            ActualState = ActualState.Connecting;
            IsStreamError = false;

            try
            {
                // Exceptions thrown when starting the open are mapped to an error state here;
                // failures after the call are reported through VideoOpened.
                videoElement.BeginOpen(absoluteUri, VideoOpened, requestedUrl);
            }
            catch (AxisVideoException e)
            {
                var errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestedUrl);
            }
            catch (InvalidOperationException e)
            {
                var errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestedUrl);
            }
        }

        /// <summary>
        /// Completes the open started in OpenVideo; on an exception it returns early, so
        /// isConnected stays false and the pending RequestedState is left for HandleErrorState to
        /// clear.
        /// </summary>
        private void VideoOpened(IAsyncResult ar)
        {
            var requestedUrl = (Uri)ar.AsyncState;

            try
            {
                videoElement.EndOpen(ar);
            }
            catch (AxisVideoException e)
            {
                var errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestedUrl);
                return;
            }
            catch (InvalidOperationException e)
            {
                var errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestedUrl);
                return;
            }

            log.Debug("Video opened. RequestedState: {0}", RequestedState);

            // Only Play and Pause act here: both seek to the stored Position if it differs, apply
            // the speed ratio, then either play or pause on a poster frame. Stop and NoChange
            // leave the opened stream as it is.
            switch (RequestedState)
            {
                case RequestedState.Play:
                {
                    if (videoElement.Position != Position)
                    {
                        log.Debug("Changing play position from {0} to {1}",
                            videoElement.Position,
                            Position);
                        // SetPosition is called directly because isConnected is still false, so
                        // SetVideoElementPosition would skip the seek.
                        SetPosition();
                    }

                    videoElement.SpeedRatio = SpeedRatio;
                    videoElement.Play();
                    break;
                }
                case RequestedState.Pause:
                {
                    if (videoElement.Position != Position)
                    {
                        log.Debug("Changing pause position from {0} to {1}",
                            videoElement.Position,
                            Position);
                        SetPosition();
                    }

                    videoElement.SpeedRatio = SpeedRatio;
                    videoElement.PosterFramePause();
                    break;
                }
            }

            // The request is cleared before isConnected becomes true, so the callback triggered by
            // the reset cannot replay the state that was just applied.
            RequestedState = RequestedState.NoChange;
            isConnected = true;
            HasAudio = videoElement.HasAudio;
            // Pulsing this property makes VideoStreamOpenedChanged fetch a dewarping transform for
            // the newly opened stream.
            IsVideoStreamOpened = true;
        }

        private void SetPosition()
        {
            videoElement.Position = Position;
        }

        /// <summary>
        /// The check uses Uri's equality operator. Example: a failure for URL A arriving after
        /// ConnectionUrl was changed to B sets ActualState to None and leaves B's pending request
        /// untouched.
        /// </summary>
        private void HandleErrorState(ActualState errorState, Uri requestedUrl)
        {
            if (requestedUrl != ConnectionUrl)
            {
                log.Info("Ignoring connection failure since a new connection has been requested.");
                ActualState = ActualState.None;
                return;
            }
            
            log.Info("Could not open video.");
            // Software rendering is forced on this instance's element only, while a
            // NoAudioHardware error also sets the static flag so later instances start without
            // audio.
            if (errorState == ActualState.RenderingError)
            {
                log.Info("Forcing software rendering for the current video element instance");
                videoElement.ForceSoftwareRendering = true;
            }
            if (errorState == ActualState.NoAudioHardware)
            {
                ForceNoAudioHardware = true;
                videoElement.RenderAudio = false;
            }

            // Clearing RequestedState drops any pending play or pause that was waiting for this
            // open.
            ActualState = errorState;
            RequestedState = RequestedState.NoChange;
        }

        /// <summary>
        /// Runs when ConnectionUrl becomes null; the video is always closed, but DataContext is
        /// cleared only if the control is now marked disconnected.
        /// </summary>
        private void Disconnect()
        {
            CloseVideo();
            SetDisconnectedState();

            if (isDisconnected)
            {
                // Clearing DataContext detaches the control from its data source, which also
                // affects any bindings that depend on it.
                DataContext = null;
                Log.Info("Disconnected");
            }
        }

        /// <summary>
        /// A failed Close is only logged; the timer is stopped and isConnected cleared in either
        /// case.
        /// </summary>
        private void CloseVideo()
        {
            log.Info("Close video");
            try
            {
                videoElement.Close();
            }
            catch (InvalidOperationException e)
            {
                Log.Error("Error closing video {0}", e);
            }

            positionUpdateTimer.IsEnabled = false;
            isConnected = false;
        }

        /// <summary>
        /// Seeks only for external Position writes while connected; writes during UpdatePosition or
        /// before an open completes are ignored.
        /// </summary>
        private void SetVideoElementPosition()
        {
            if (!ignorePositionUpdates && isConnected)
            {
                SetPosition();
            }
        }

        /// <summary>
        /// The flag surrounds the write so PositionPropertyChanged sees it set and does not seek
        /// the element back to the value just read.
        /// </summary>
        private void UpdatePosition()
        {
            ignorePositionUpdates = true;
            Position = videoElement.Position;
            ignorePositionUpdates = false;
        }

        /// <summary>
        /// Only ErrorForCompressedTransport sets IsStreamError; every other graph error is just
        /// logged, and ActualState is not changed here.
        /// </summary>
        private void VideoElementGraphError(object sender, GraphErrorArgs args)
        {
            log.Info("GraphError - ErrorCode: {0}, EventCode: {1}", 
                args.ErrorCode,
                args.EventCode);

            if (args.EventCode == GraphEventCode.ErrorForCompressedTransport)
            {
                IsStreamError = true;
            }
        }

        /// <summary>
        /// Every element state change is mirrored into ActualState through StateConverter. The
        /// timer is started only when connected, playing and given an interval; it is stopped
        /// elsewhere, by pause, stop, media end or close.
        /// </summary>
        private void VideoElementStateChanged(object sender, GraphStateChangedEventArgs args)
        {
            log.Info("StateChanged - State: {0}, IsConnected: {1}",
                args.State.ToString(),
                isConnected);

            ActualState = StateConverter.ToActualState(args.State);

            if (isConnected && ActualState == ActualState.Playing)
            {
                if (PositionUpdateInterval != null)
                {
                    positionUpdateTimer.Interval = PositionUpdateInterval.Value;
                    positionUpdateTimer.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Reaching the end stops the position timer, so Position keeps the value from the last
        /// tick.
        /// </summary>
        private void VideoElementMediaEnded(object sender, EventArgs e)
        {
            log.Info("MediaEnded");
            ActualState = ActualState.MediaEnded;
            positionUpdateTimer.IsEnabled = false;
        }

        private void VideoElementBufferingChanged(object sender, BufferingChangedEventArgs args)
        {
            log.Debug("Buffering Changed to {0}", args.IsBuffering);
        }

        /// <summary>
        /// Handlers are attached here and detached in VideoControlUnloaded, so repeated load and
        /// unload cycles leave exactly one subscription of each.
        /// </summary>
        private void VideoControlLoaded(object sender, RoutedEventArgs e)
        {
            positionUpdateTimer.Tick += PositionTimerTick;
            videoElement.SizeChanged += UpdateResolution;

            // A URL set before load was not opened by the change handler, so it is opened here.
            if (!isConnected && ConnectionUrl != null && IsControlReady())
            {
                ConnectionUrlChanged(ConnectionUrl);
            }
        }

        /// <summary>
        /// Unloading also releases the COM dewarping transform, so a control that is loaded again
        /// has no transform until the next stream open.
        /// </summary>
        private void VideoControlUnloaded(object sender, RoutedEventArgs e)
        {
            positionUpdateTimer.Tick -= PositionTimerTick;
            videoElement.SizeChanged -= UpdateResolution;

            ReleaseDewarpTransform(this);
        }

        /// <summary>
        /// Resolution takes the element's natural video size, not the laid-out size that raised the
        /// event.
        /// </summary>
        private void UpdateResolution(object sender, SizeChangedEventArgs e)
        {
            Resolution = new Size(NaturalWidth, NaturalHeight);
        }

        private void PositionTimerTick(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        /// <summary>
        /// On each change to true, the previous transform is released before the new one is
        /// fetched, so at most one COM reference is held at a time; a null result clears the
        /// property.
        /// </summary>
        private static void VideoStreamOpenedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var videoControl = d as VideoControl;
            if (videoControl != null && (bool)e.NewValue)
            {
                ReleaseDewarpTransform(videoControl);

                var transform = videoControl.GetDewarpingTransform();
                videoControl.SetValue(DewarpTransformProperty, transform);
            }
        }

        /// <summary>
        /// The property is set to null after releasing, so a later call does not release the same
        /// object again.
        /// </summary>
        private static void ReleaseDewarpTransform(VideoControl videoControl)
        {
            if (videoControl.DewarpTransform != null)
            {
                Marshal.ReleaseComObject(videoControl.DewarpTransform);
                videoControl.DewarpTransform = null;
            }
        }
    }
}
