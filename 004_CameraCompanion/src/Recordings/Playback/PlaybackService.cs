using System;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Playback
{
    /// <summary>
    /// Playback of the selected camera on the playback clock: a seek of the clock (a tick that is
    /// no continuation) plays the schedules at that position, the end of a clip plays the next
    /// recording, and jumps move the clock.
    /// </summary>
    [SingleInstance]
    internal class PlaybackService : IPlaybackService
    {
        /// <summary>How far one jump forward or backward moves the clock.</summary>
        internal static readonly TimeSpan JumpInterval = TimeSpan.FromSeconds(10);

        private readonly IScheduleService scheduleService;
        private readonly IClockService clockService;

        private PlaybackState currentState = PlaybackState.Stopped;
        private double speedRatio = 1;
        private RecordingClip selectedClip;

        public PlaybackService(IScheduleService scheduleService, IClockService clockService)
        {
            Parameter.RequiresNotNull(scheduleService);
            Parameter.RequiresNotNull(clockService);

            this.scheduleService = scheduleService;
            this.clockService = clockService;

            scheduleService.ScheduleTriggered += OnScheduleTriggered;
            scheduleService.SearchStatusUpdated += OnSearchStatusUpdated;
            clockService.Tick += OnTick;
        }

        public event EventHandler<EventArgs> SelectedCameraChanged;

        public event EventHandler<EventArgs> CurrentStateChanged;

        public event EventHandler<EventArgs> SpeedRatioChanged;

        public event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;

        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        public Camera SelectedCamera { get; private set; }

        public PlaybackState CurrentState
        {
            get => currentState;
            private set
            {
                if (currentState != value)
                {
                    currentState = value;
                    CurrentStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public double SpeedRatio
        {
            get => speedRatio;
            set
            {
                speedRatio = value;
                SpeedRatioChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int GetMainVideoClipHeight() => selectedClip?.Recording.Height ?? 0;

        public int GetMainVideoClipWidth() => selectedClip?.Recording.Width ?? 0;

        public void SetSelectedCamera(Camera camera, DateTime? position = null)
        {
            SelectedCamera = camera;
            selectedClip = null;
            SelectedCameraChanged?.Invoke(this, EventArgs.Empty);
            if (camera == null)
            {
                Stop();
                return;
            }

            if (CurrentState == PlaybackState.Stopped)
            {
                CurrentState = PlaybackState.Playing;
            }

            if (position.HasValue)
            {
                clockService.MoveToPosition(position.Value);
            }
            else
            {
                scheduleService.PlayRecording();
            }
        }

        public void Play()
        {
            var wasStopped = CurrentState == PlaybackState.Stopped;
            CurrentState = PlaybackState.Playing;
            if (wasStopped && SelectedCamera != null)
            {
                scheduleService.PlayRecording(clockService.Position);
            }
        }

        public void Pause()
        {
            if (CurrentState == PlaybackState.Playing)
            {
                CurrentState = PlaybackState.Paused;
            }
        }

        public void Stop()
        {
            CurrentState = PlaybackState.Stopped;
        }

        public void NextRecording() => scheduleService.PlayNextRecording();

        public void PreviousRecording() => scheduleService.PlayPreviousRecording();

        public void JumpForward() => clockService.MoveToPosition(clockService.Position + JumpInterval);

        public void JumpBackward()
        {
            var position = clockService.Position - JumpInterval;
            // Before the start of the current recording the jump lands near the end of the previous one.
            if (selectedClip != null && position < selectedClip.ClipStartTime && !scheduleService.HasRecording(position))
            {
                scheduleService.MoveToPreviousRecordingEnd(JumpInterval);
                return;
            }

            clockService.MoveToPosition(position);
        }

        public void NotifyPlaybackEnded() => scheduleService.PlayNextRecording();

        private void OnTick(object sender, TickEventArgs e)
        {
            // Continuations come from the video being played; anything else is a seek.
            if (!e.IsContinuation && SelectedCamera != null && CurrentState != PlaybackState.Stopped)
            {
                scheduleService.PlayRecording(e.Position);
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            if (SelectedCamera != null && e.CameraId == SelectedCamera.Id)
            {
                selectedClip = e.Trigger == ScheduleTrigger.StartPlayback ? e.RecordingClip : null;
            }

            ScheduleTriggered?.Invoke(this, e);
        }

        private void OnSearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            SearchStatusUpdated?.Invoke(this, e);
            // Once the selected camera's search is done, playback starts at the clock position.
            if (e.SearchStatus == SearchStatus.Completed && SelectedCamera != null && e.CameraId == SelectedCamera.Id && CurrentState == PlaybackState.Playing)
            {
                scheduleService.PlayRecording(clockService.Position);
            }
        }
    }
}
