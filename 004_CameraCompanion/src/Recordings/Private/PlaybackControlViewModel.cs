using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using AxisVideoElementLib;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.Thumbnails.Private;
using CameraCompanion.Media.Status;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Shared part of the main and thumbnail playback views: turns the playback service's
    /// schedules into a playback video view model for the camera shown, keeps it in step with the
    /// service's speed, and reports position, start and end to the derived view.
    /// </summary>
    internal abstract class PlaybackControlViewModel : ViewModelBase, IPlaybackControlViewModel
    {
        private readonly IDispatcherService dispatcherService;
        private readonly Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider;
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly bool isThumbnail;

        protected PlaybackControlViewModel(
            IPlaybackService playbackService,
            IDispatcherService dispatcherService,
            IPlaybackStatusControlViewModel statusControlViewModel,
            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
            IThumbnailDisplayService thumbnailDisplayService,
            bool isThumbnail)
        {
            Parameter.RequiresNotNull(playbackService, nameof(playbackService));
            Parameter.RequiresNotNull(statusControlViewModel, nameof(statusControlViewModel));
            Parameter.RequiresNotNull(playbackVideoViewModelProvider, nameof(playbackVideoViewModelProvider));

            PlaybackService = playbackService;
            StatusControlViewModel = statusControlViewModel;
            this.dispatcherService = dispatcherService;
            this.playbackVideoViewModelProvider = playbackVideoViewModelProvider;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.isThumbnail = isThumbnail;
            LogInstance = Log.Create();
            Volume = 100;
        }

        public abstract Camera Camera { get; }

        /// <summary>
        /// Whether a schedule may open a new stream. Thumbnails open one only while video is shown
        /// in thumbnails.
        /// </summary>
        public virtual bool NewStreamAllowed => !isThumbnail || thumbnailDisplayService.ShowVideoInThumbnails;

        public DateTime? AbsolutePosition => PlaybackVideoControlViewModel?.AbsolutePosition;

        public IPlaybackStatusControlViewModel StatusControlViewModel { get; }

        public IPlaybackVideoControlViewModel PlaybackVideoControlViewModel
        {
            get { return Get<IPlaybackVideoControlViewModel>(); }
            private set { Set(value); }
        }

        public bool HasAudio => PlaybackVideoControlViewModel?.HasAudio ?? false;

        /// <summary>
        /// Volume given to every playback video this view creates.
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// Quality mode given to every playback video this view creates.
        /// </summary>
        public H264QualityMode QualityMode { get; set; }

        protected ILog LogInstance { get; }

        protected IPlaybackService PlaybackService { get; }

        public override void OnLoaded()
        {
            base.OnLoaded();
            PlaybackService.SpeedRatioChanged += OnSpeedRatioChanged;
            thumbnailDisplayService.VideoInThumbnailsChanged += OnVideoInThumbnailsChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            PlaybackService.SpeedRatioChanged -= OnSpeedRatioChanged;
            thumbnailDisplayService.VideoInThumbnailsChanged -= OnVideoInThumbnailsChanged;
        }

        protected virtual void PositionUpdated()
        {
        }

        protected virtual void PlaybackStarted()
        {
        }

        protected virtual void PlaybackEnded()
        {
        }

        /// <summary>
        /// Acts on a schedule for this view's camera with the clip the derived view chose.
        /// </summary>
        protected void HandleScheduleTriggered(ScheduleTriggeredEventArgs e, RecordingClip recordingClip)
        {
            Parameter.RequiresNotNull(e, nameof(e));
            LogInstance.Debug("Schedule {0} for camera {1}, continuation: {2}", e.Trigger, e.CameraId, e.IsContinuation);

            switch (e.Trigger)
            {
                case ScheduleTrigger.StartPlayback:
                    if (recordingClip == null)
                    {
                        StopPlayback();
                        StatusControlViewModel.ReportNoRecording();
                        return;
                    }

                    var offset = e.PlaybackStart - recordingClip.RecordingStartTime;
                    var current = PlaybackVideoControlViewModel;
                    if (current != null && current.IsPlayingRecording(recordingClip))
                    {
                        // A continuation of the clip already playing runs on by itself; a jump
                        // within it only seeks.
                        if (!e.IsContinuation)
                        {
                            current.ChangePosition(offset);
                        }
                    }
                    else if (current != null || NewStreamAllowed)
                    {
                        ChangeRecording(recordingClip, offset);
                    }
                    else
                    {
                        // A recording is there, but this view may not open a stream for it.
                        StatusControlViewModel.ReportNoStream();
                    }

                    break;

                case ScheduleTrigger.BeforePlayback:
                case ScheduleTrigger.NoRecordingAvailable:
                    StopPlayback();
                    StatusControlViewModel.ReportNoRecording();
                    break;

                default:
                    Asserter.Fail("Unknown schedule trigger: {0}", e.Trigger);
                    break;
            }
        }

        /// <summary>
        /// Plays the clip from the offset: the open video switches clip, or a new one is created.
        /// </summary>
        protected void ChangeRecording(RecordingClip recordingClip, TimeSpan offset)
        {
            Parameter.RequiresNotNull(recordingClip, nameof(recordingClip));
            var camera = Camera;
            if (camera == null)
            {
                return;
            }

            var current = PlaybackVideoControlViewModel;
            if (current != null && current.Camera.Id == camera.Id)
            {
                current.ChangeRecordingClip(recordingClip, offset);
                PlaybackStarted();
                return;
            }

            dispatcherService.DispatchOnUIThread(() =>
            {
                DetachVideo(PlaybackVideoControlViewModel);
                var video = playbackVideoViewModelProvider(new PlaybackVideoParameters(StatusControlViewModel, camera, recordingClip, isThumbnail));
                video.ChangePosition(offset);
                video.Volume = Volume;
                video.QualityMode = QualityMode;
                video.SpeedRatio = PlaybackService.SpeedRatio;
                video.PositionChanged += OnVideoPositionChanged;
                video.PlaybackEnded += OnVideoPlaybackEnded;
                PlaybackVideoControlViewModel = video;
                NotifyAllPropertiesChanged();
            });
            PlaybackStarted();
        }

        /// <summary>
        /// Drops the playback video; its view unloads and closes the stream.
        /// </summary>
        protected void StopPlayback()
        {
            if (PlaybackVideoControlViewModel == null)
            {
                return;
            }

            dispatcherService.DispatchOnUIThread(() =>
            {
                DetachVideo(PlaybackVideoControlViewModel);
                PlaybackVideoControlViewModel = null;
                NotifyAllPropertiesChanged();
            });
        }

        private void DetachVideo(IPlaybackVideoControlViewModel video)
        {
            if (video != null)
            {
                video.PositionChanged -= OnVideoPositionChanged;
                video.PlaybackEnded -= OnVideoPlaybackEnded;
            }
        }

        private void OnVideoPositionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(AbsolutePosition));
            PositionUpdated();
        }

        private void OnVideoPlaybackEnded(object sender, EventArgs e)
        {
            PlaybackEnded();
        }

        private void OnSpeedRatioChanged(object sender, EventArgs e)
        {
            var video = PlaybackVideoControlViewModel;
            if (video != null)
            {
                video.SpeedRatio = PlaybackService.SpeedRatio;
            }

            StatusControlViewModel.ReportSpeedRatio(PlaybackService.SpeedRatio);
        }

        private void OnVideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            // Hiding video in thumbnails closes their streams; showing it again waits for the next
            // schedule.
            if (isThumbnail && !thumbnailDisplayService.ShowVideoInThumbnails)
            {
                StopPlayback();
            }
        }
    }
}
