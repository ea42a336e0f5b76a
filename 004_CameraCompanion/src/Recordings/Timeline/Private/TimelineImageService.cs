using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline.Private.Rendering;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// Renders a camera's timeline image when its search completes, and every camera's again when
    /// the timeline width changes.
    /// </summary>
    [SingleInstance]
    internal class TimelineImageService : ITimelineImageService
    {
        private readonly IScheduleAggregator scheduleAggregator;
        private readonly ITimelineRenderer timelineRenderer;
        private int timelineWidth;

        public TimelineImageService(IScheduleAggregator scheduleAggregator, ITimelineRenderer timelineRenderer)
        {
            this.scheduleAggregator = scheduleAggregator;
            this.timelineRenderer = timelineRenderer;
            scheduleAggregator.SearchStatusUpdated += OnSearchStatusUpdated;
        }

        public event EventHandler<CameraTimelineChangedEventArgs> CameraTimelineChanged;

        public void ReportNewTimelineWidth(double timelineWidth)
        {
            var width = (int)timelineWidth;
            if (width == this.timelineWidth)
            {
                return;
            }

            this.timelineWidth = width;
            foreach (var schedule in scheduleAggregator.AvailableSchedules.ToList())
            {
                Render(schedule.CameraId, schedule.SearchInterval, schedule.TimelineClips);
            }
        }

        private void OnSearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            if (e.SearchStatus != SearchStatus.Completed)
            {
                return;
            }

            // A camera whose search found nothing gets an empty image, so an earlier one is cleared.
            var clips = scheduleAggregator.TryGetSchedule(e.CameraId)?.TimelineClips ?? new List<RecordingClip>();
            Render(e.CameraId, e.SearchInterval, clips);
        }

        private void Render(CameraId cameraId, DateTimeInterval interval, IList<RecordingClip> clips)
        {
            timelineRenderer.RenderTimelineAsync(clips, interval, timelineWidth)
                .Then(brush => CameraTimelineChanged?.Invoke(this, new CameraTimelineChangedEventArgs(cameraId, interval, brush)))
                .FailOnFaulted();
        }
    }
}
