/*
 * Drives the main recording playback view for the camera currently selected in the playback
 * service, linking that service, a shared clock service and a stored video-quality preference.
 * OnLoaded subscribes to schedule and camera-change events and OnUnloaded removes them, so the two
 * calls must stay paired. When a schedule fires for the current camera, both its high- and
 * low-quality clips are remembered, and the one matching the quality toggle is passed to the base
 * class to play. Toggling quality later resumes at the same absolute time in the other clip, and
 * the playback position is fed back to the clock service as ticks.
 */
using System;
using AxisVideoElementLib;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.LiveView.Thumbnails.Private;
using Axis.UI.UIDispatcher;
using Telvonex.Dewarp;

namespace CameraCompanion.Recordings.Private
{
    internal class MainPlaybackControlViewModel : PlaybackControlViewModel, IMainPlaybackControlViewModel
    {
        private readonly IClockService clockService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        /// <summary>
        /// The high- and low-quality clips of the last schedule for the current camera. They are
        /// null until such a schedule arrives and are always replaced together.
        /// </summary>
        private RecordingClip recordingClip;
        private RecordingClip lowQualityClip;

        /// <summary>
        /// The status view model is created once here by calling the provider with false, and the
        /// base class receives it directly.
        /// </summary>
        public MainPlaybackControlViewModel(IPlaybackService playbackService, IDispatcherService dispatcherService,
                                        Func<bool, IPlaybackStatusControlViewModel> statusControlViewModelProvider,
                                        Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
                                        IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
                                        IThumbnailDisplayService thumbnailDisplayService,
                                        IClockService clockService)
            : base(playbackService, dispatcherService, statusControlViewModelProvider(false), playbackVideoViewModelProvider, thumbnailDisplayService, false)
        {
            this.clockService = clockService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            
            LogInstance.Info(string.Empty);

            QualityMode = (H264QualityMode)272;
        }

        public override Camera Camera
        {
            // Read through from the service on every access, so it follows selection changes
            // without a cached copy.
            get { return PlaybackService.SelectedCamera; }
        }

        public override bool NewStreamAllowed
        {
            get { return true; }
        }

        public DewarpData DewarpData
        {
            get
            {
                // Null while no video control view model exists, for example before any clip has
                // been scheduled.
                return PlaybackVideoControlViewModel?.DewarpData;
            }
        }

        public bool IsHighQualitySelected
        {
            get { return Get<bool>("IsHighQualitySelected"); }
            set
            {
                // This early return keeps the preference and the playing recording untouched when
                // the value is unchanged, including the reassignment made in OnLoaded.
                if (IsHighQualitySelected == value) return;

                // The value is stored before ChangeRecordingQuality runs, because
                // GetRecordingClipToUse reads this property to pick the clip.
                Set(value, "IsHighQualitySelected");
                preferHigherQualityVideoSetting.Value = value;
                ChangeRecordingQuality();
            }
        }

        public string QualityToggleText
        {
            get { return Resources.ContextMenu_QualityToggle; }
        }

        public bool CanTakeSnapshot()
        {
            return PlaybackVideoControlViewModel != null;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // This goes through the setter, so a differing stored preference can immediately
            // switch a clip remembered from an earlier schedule.
            IsHighQualitySelected = preferHigherQualityVideoSetting.Value;
            PlaybackService.ScheduleTriggered += OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged += HandleSelectedCameraChanged;

            // With no camera selected, the status is cleared and playback is stopped, so no stale
            // video stays on screen.
            if (PlaybackService.SelectedCamera == null)
            {
                StatusControlViewModel.ClearStatus();
                StatusControlViewModel.ReportVideoControlStatus(Media.Video.ActualState.None);
                StopPlayback();
            }

            // This runs after the handlers are attached, so a schedule raised by moving the clock
            // reaches OnScheduleTriggered.
            clockService.MoveToPosition(clockService.Position);
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Detaching prevents a second handler from being added on the next OnLoaded.
            PlaybackService.ScheduleTriggered -= OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged -= HandleSelectedCameraChanged;
        }

        protected override void PositionUpdated()
        {
            if (PlaybackVideoControlViewModel != null)
            {
                // The video's absolute position becomes the clock's tick, keeping the shared
                // timeline in step with playback.
                clockService.UpdateTick(PlaybackVideoControlViewModel.AbsolutePosition);
            }
        }

        protected override void PlaybackStarted()
        {
            clockService.StartAcceptTickUpdates();
        }

        protected override void PlaybackEnded()
        {
            PlaybackService.NotifyPlaybackEnded();
        }

        private void ChangeRecordingQuality()
        {
            // The switch only happens mid-playback, and only when the two clips are different
            // recordings. Example: start 10:00:00 and position 10:05:30 give an offset of 5 min 30
            // s into the chosen clip.
            if (AbsolutePosition.HasValue && recordingClip != null && recordingClip.RecordingId != lowQualityClip.RecordingId)
            {
                var clip = GetRecordingClipToUse();
                var offset = AbsolutePosition.Value - clip.RecordingStartTime;
                ChangeRecording(clip, offset);
            }
        }

        private void HandleSelectedCameraChanged(object sender, EventArgs e)
        {
            if (PlaybackService.SelectedCamera == null)
            {
                StopPlayback();
                StatusControlViewModel.ClearStatus();
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            // Schedules for other cameras, or ones arriving while no camera is selected, are
            // ignored.
            if (Camera == null || e.CameraId != Camera.Id) return;
            recordingClip = e.RecordingClip;
            lowQualityClip = e.LowQualityClip;
            HandleScheduleTriggered(e, GetRecordingClipToUse());
        }

        private RecordingClip GetRecordingClipToUse()
        {
            return IsHighQualitySelected ? recordingClip : lowQualityClip;
        }
    }
}
