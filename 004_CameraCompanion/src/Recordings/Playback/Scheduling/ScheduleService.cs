using System;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Hands every search to the aggregator and plays the schedules it builds: a position is
    /// played on every camera that has a recording there, in step, while next and previous step
    /// through the selected camera's recordings.
    /// </summary>
    [SingleInstance]
    internal class ScheduleService : IScheduleService
    {
        private readonly IScheduleAggregator scheduleAggregator;
        private readonly Lazy<IPlaybackService> playbackService;

        public ScheduleService(IScheduleAggregator scheduleAggregator, IRecordingSearchService recordingSearchService, Lazy<IPlaybackService> playbackService)
        {
            Parameter.RequiresNotNull(scheduleAggregator);
            Parameter.RequiresNotNull(recordingSearchService);
            Parameter.RequiresNotNull(playbackService);

            this.scheduleAggregator = scheduleAggregator;
            this.playbackService = playbackService;

            recordingSearchService.SearchStarted += (s, e) => scheduleAggregator.AddSearchTasks(e.SearchTasks, e.SearchInterval);
            scheduleAggregator.SearchStatusUpdated += (s, e) => SearchStatusUpdated?.Invoke(this, e);
        }

        public event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;

        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        /// <summary>
        /// Without a position, the selected camera's current recording is played from its start.
        /// </summary>
        public bool PlayRecording(DateTime? position = null)
        {
            var selected = SelectedSchedule();
            if (position == null)
            {
                if (selected == null)
                {
                    NoRecording(false);
                    return false;
                }

                position = selected.CurrentScheduledStartTime;
            }

            return PlayAll(position.Value, false);
        }

        public void PlayNextRecording()
        {
            var selected = SelectedSchedule();
            if (selected == null || selected.IsAtEnd)
            {
                NoRecording(true);
                return;
            }

            selected.MoveNext();
            PlayAll(selected.CurrentScheduledStartTime, true);
        }

        public void PlayPreviousRecording()
        {
            var selected = SelectedSchedule();
            if (selected == null)
            {
                NoRecording(false);
                return;
            }

            // At the first recording, it is played again from its start.
            if (!selected.IsAtBeginning)
            {
                selected.MovePrevious();
            }

            PlayAll(selected.CurrentScheduledStartTime, false);
        }

        public void MoveToPreviousRecordingEnd(TimeSpan endOffset)
        {
            var selected = SelectedSchedule();
            if (selected == null || selected.IsAtBeginning)
            {
                PlayPreviousRecording();
                return;
            }

            selected.MovePrevious();
            var position = selected.CurrentScheduledStopTime - endOffset;
            PlayAll(position < selected.CurrentScheduledStartTime ? selected.CurrentScheduledStartTime : position, false);
        }

        public bool HasRecording(DateTime position)
        {
            return SelectedSchedule()?.IsPositionWithinAnyRecording(position) ?? false;
        }

        private ISchedule SelectedSchedule()
        {
            var camera = playbackService.Value.SelectedCamera;
            var schedule = camera == null ? null : scheduleAggregator.TryGetSchedule(camera.Id);
            return schedule != null && schedule.TimelineClips.Any() ? schedule : null;
        }

        /// <summary>
        /// Returns whether the selected camera has a recording at the position.
        /// </summary>
        private bool PlayAll(DateTime position, bool isContinuation)
        {
            var selectedCamera = playbackService.Value.SelectedCamera;
            var started = false;
            foreach (var cameraId in scheduleAggregator.AllCameraIds.ToList())
            {
                var schedule = scheduleAggregator.TryGetSchedule(cameraId);
                if (schedule == null || !schedule.TimelineClips.Any())
                {
                    Raise(new ScheduleTriggeredEventArgs(cameraId, isContinuation, ScheduleTrigger.NoRecordingAvailable));
                    continue;
                }

                schedule.MoveToPosition(position);
                var start = position < schedule.CurrentScheduledStartTime ? schedule.CurrentScheduledStartTime : position;
                if (start > schedule.CurrentScheduledStopTime)
                {
                    // Past the last recording.
                    schedule.IsPlayingCurrentRecording = false;
                    Raise(new ScheduleTriggeredEventArgs(cameraId, isContinuation, ScheduleTrigger.NoRecordingAvailable));
                    continue;
                }

                if (start > position)
                {
                    // A gap: the camera waits until its next recording begins.
                    schedule.IsPlayingCurrentRecording = false;
                    Raise(new ScheduleTriggeredEventArgs(cameraId, isContinuation, ScheduleTrigger.BeforePlayback));
                    if (selectedCamera == null || cameraId != selectedCamera.Id)
                    {
                        continue;
                    }
                }

                schedule.IsPlayingCurrentRecording = true;
                started |= selectedCamera != null && cameraId == selectedCamera.Id;
                Raise(new ScheduleTriggeredEventArgs(cameraId, isContinuation, schedule.CurrentRecordingClip, schedule.CurrentLowQualityClip, start));
            }

            return started;
        }

        private void NoRecording(bool isContinuation)
        {
            var camera = playbackService.Value.SelectedCamera;
            if (camera != null)
            {
                Log.Info("No recording to play for {0}", camera);
                Raise(new ScheduleTriggeredEventArgs(camera.Id, isContinuation, ScheduleTrigger.NoRecordingAvailable));
            }
        }

        private void Raise(ScheduleTriggeredEventArgs e)
        {
            ScheduleTriggered?.Invoke(this, e);
        }
    }
}
