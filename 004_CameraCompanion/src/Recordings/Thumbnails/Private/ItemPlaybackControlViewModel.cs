/*
 * Drives the playback control shown inside one recording thumbnail for a single camera. The
 * constructor mutes the control, sets the default quality and re-raises change notifications for
 * every property whenever the status view-model's Status changes. OnLoaded subscribes to the clock
 * tick, search-status and schedule events, and OnUnloaded removes the same handlers, so the two
 * are meant to be called in pairs. On each clock tick the video position is compared with the
 * shared clock and moved back onto it when the lag is too large. Search and schedule events are
 * filtered by camera id before being passed to the status view-model or the base class.
 */
namespace CameraCompanion.Recordings.Thumbnails.Private
{
    using System;
    using System.Windows.Input;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using AxisVideoElementLib;

    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.Thumbnails.Private;
    using CameraCompanion.Media.Status;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Private;

    /// <summary>
    /// A view-model that represents the playback-control that is hosted
    /// by an item in the <see cref="ThumbnailView"/>.
    /// </summary>
    internal class ItemPlaybackControlViewModel : PlaybackControlViewModel, IItemPlaybackControlViewModel
    {
        /// <summary>
        /// Lag tolerance at normal speed; IsLagWithinThresholds scales it by SpeedRatio, so at 2x
        /// speed the limit is 8 seconds.
        /// </summary>
        private const int LagLimitSeconds = 4;

        private readonly IClockService clockService;
        private readonly IPlaybackService playbackService;
        private readonly PropertyObserver<IPlaybackStatusControlViewModel> statusObserver;

        private Camera camera;

        public ItemPlaybackControlViewModel(
            IPlaybackService playbackService,
            Axis.UI.UIDispatcher.IDispatcherService dispatcherService,
            IPlaybackStatusControlViewModel statusControlViewModel,
            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
            IThumbnailDisplayService thumbnailDisplayService,
            IClockService clockService,
            Camera camera)
            : base(playbackService, dispatcherService, statusControlViewModel, playbackVideoViewModelProvider, thumbnailDisplayService, true)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(clockService, "clockService");

            this.camera = camera;
            this.clockService = clockService;
            this.playbackService = playbackService;

            LogInstance.Info();

            // Thumbnail playback starts muted.
            this.Volume = 0;
            this.QualityMode = H264QualityMode.Default;

            this.statusObserver = new PropertyObserver<IPlaybackStatusControlViewModel>(this.StatusControlViewModel);
            // Any Status change refreshes every binding, so IsShowingVideo and the other
            // properties update together.
            this.statusObserver.RegisterHandler(scv => scv.Status, _ => this.NotifyAllPropertiesChanged());

            this.PlayPauseCommand = new RelayCommand(this.PlayPause);
        }

        /// <summary>
        /// Gets a value indicating whether the playback control is showing video.
        /// </summary>
        public bool IsShowingVideo
        {
            get
            {
                return this.StatusControlViewModel.IsShowingVideo;
            }
        }

        public string CameraName
        {
            get
            {
                return this.camera.Name;
            }
        }

        public override Camera Camera
        {
            get
            {
                return this.camera;
            }
        }

        public ICommand PlayPauseCommand
        {
            get;
            private set;
        }

        public void UpdateCamera(Camera updatedCamera)
        {
            // The constructor rejects a null camera, but this replacement is not checked; all
            // properties are then re-notified so CameraName and Camera bindings pick up the new
            // value.
            this.camera = updatedCamera;

            base.NotifyAllPropertiesChanged();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            this.clockService.Tick += this.ClockTick;

            this.PlaybackService.SearchStatusUpdated += this.SearchStatusUpdated;
            this.PlaybackService.ScheduleTriggered += OnScheduleTriggered;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.clockService.Tick -= this.ClockTick;

            this.PlaybackService.SearchStatusUpdated -= this.SearchStatusUpdated;
            this.PlaybackService.ScheduleTriggered -= OnScheduleTriggered;
        }

        private void PlayPause()
        {
            // The command only acts when this thumbnail's camera is the service's selected camera;
            // for any other camera it does nothing.
            if (this.playbackService.SelectedCamera == this.camera)
            {
                // Any state other than Playing, including paused or stopped, starts playback.
                if (this.playbackService.CurrentState != PlaybackState.Playing)
                {
                    this.playbackService.Play();
                }
                else
                {
                    this.playbackService.Pause();
                }
            }
        }

        private void ClockTick(object sender, TickEventArgs e)
        {
            // Sync the clock if this is a continuation (i.e. not a jump) and the video is playing
            if (this.PlaybackVideoControlViewModel != null && e.IsContinuation && this.PlaybackVideoControlViewModel.ActualState == ActualState.Playing)
            {
                // Lag is positive when the video is ahead of the clock, for example a video at
                // 10:00:07 against a clock at 10:00:02 gives 5 seconds.
                TimeSpan lag = this.PlaybackVideoControlViewModel.AbsolutePosition - e.Position;

                if (!this.IsLagWithinThresholds(lag))
                {
                    LogInstance.Debug("Lag: {0} is not accepted.", lag);
                    // Subtracting the lag moves the video onto the clock; with a 5 second lag the
                    // position goes back 5 seconds.
                    this.PlaybackVideoControlViewModel.ChangePosition(this.PlaybackVideoControlViewModel.Position - lag);
                }
            }
        }

        private bool IsLagWithinThresholds(TimeSpan lag)
        {
            // With SpeedRatio 0.5 the limit is 4 × 0.5 = 2 seconds.
            TimeSpan limit = TimeSpan.FromSeconds(LagLimitSeconds * this.PlaybackService.SpeedRatio);

            if (lag > limit || lag < -limit)
            {
                TimeSpan? timeSinceLastFrame = this.PlaybackVideoControlViewModel.TimeSinceLastFrame;

                // Lag beyond the limit is rejected only when a frame arrived less than the limit
                // ago; when no frame time is known or the last frame is older, the lag is accepted
                // and no repositioning happens.
                if (timeSinceLastFrame.HasValue && timeSinceLastFrame < limit)
                {
                    return false;
                }
            }

            return true;
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            if (this.Camera.Id == e.CameraId)
            {
                SearchStatus searchStatus = e.SearchStatus;

                // Started, Searching and Scheduling all show the searching indicator, while
                // Completed shows the scheduler result.
                if (searchStatus == SearchStatus.Started || searchStatus == SearchStatus.Searching || searchStatus == SearchStatus.Scheduling)
                {
                    this.StatusControlViewModel.ReportSearching();
                }
                else if (searchStatus == SearchStatus.Completed)
                {
                    this.StatusControlViewModel.ReportSearchResult(e.SchedulerResult);
                }
                else
                {
                    // Every known status is handled above.
                    Asserter.Fail("Unknown search status: {0}", e.SearchStatus);
                }
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            // Only events for this thumbnail's camera are handled, and a null camera skips the
            // event entirely.
            if (Camera == null || e.CameraId != Camera.Id)
            {
                return;
            }

            // The base class receives the event together with its low-quality clip.
            HandleScheduleTriggered(e, e.LowQualityClip);
        }
    }
}
