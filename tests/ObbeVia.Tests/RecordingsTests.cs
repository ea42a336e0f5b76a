namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Timeline;
    using Xunit;

    public class RecordingsTests
    {
        private static readonly VapixDevice Camera = new VapixDevice("127.0.0.11", 80, new NetworkCredential("root", "pass"));

        [Fact]
        public async Task OneDaysRecordingsOfACameraAreScheduledOntoTheTimeline()
        {
            SimulatedDevices.Reset();
            var day = DateTime.UtcNow.Date.AddDays(-1);
            var interval = new DateTimeInterval(day, day.AddDays(1));
            var listed = await new RecordingClient().ListRecordingsAsync(Camera, new SearchOptions(startTime: interval.Start, endTime: interval.End), CancellationToken.None);
            var recordings = listed.Select(r => new Recording(r.RecordingId, r.DiskId, r.VideoInfo.Width, r.VideoInfo.Height, 25f, r.StartTime.Value, r.StopTime.Value, RecordingCategory.Continuous, r.Status, r.Locked))
                .TrimOverlappingRecordings().ToList();
            Assert.NotEmpty(recordings);

            var aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
            var cameraId = CameraId.NewId();
            var completed = new TaskCompletionSource<SearchStatusEventArgs>();
            aggregator.SearchStatusUpdated += (s, e) => { if (e.SearchStatus == SearchStatus.Completed) completed.TrySetResult(e); };
            aggregator.AddSearchTasks(new Dictionary<CameraId, Task<RecordingSearchResult>> { [cameraId] = Task.FromResult(new RecordingSearchResult(cameraId, interval, recordings)) }, interval);

            Assert.Equal(SchedulerResult.RecordingsFound, (await completed.Task).SchedulerResult);
            var schedule = aggregator.TryGetSchedule(cameraId);
            var covered = schedule.TimelineClips.Sum(c => c.ClipLength.Ticks);
            Assert.Equal(recordings.Sum(r => (Math.Min(r.StopTime.Ticks, interval.End.Ticks) - Math.Max(r.StartTime.Ticks, interval.Start.Ticks))), covered);
            Assert.True(schedule.IsPositionWithinAnyRecording(recordings[0].StartTime.AddSeconds(1)));
        }

        [Fact]
        public void ACameraErrorIsReportedAsNoRecordings()
        {
            var aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
            var cameraId = CameraId.NewId();
            var interval = new DateTimeInterval(DateTime.UtcNow.Date, DateTime.UtcNow.Date.AddDays(1));
            var results = new List<SearchStatusEventArgs>();
            aggregator.SearchStatusUpdated += (s, e) => results.Add(e);
            aggregator.AddSearchTasks(new Dictionary<CameraId, Task<RecordingSearchResult>> { [cameraId] = Task.FromResult(new RecordingSearchResult(cameraId, interval, SearchResultType.CameraError)) }, interval);

            Assert.Equal(new[] { SearchStatus.Searching, SearchStatus.Completed }, results.Select(r => r.SearchStatus).ToArray());
            Assert.Equal(SchedulerResult.VapixError, results.Last().SchedulerResult);
            Assert.Null(aggregator.TryGetSchedule(cameraId));
        }

        [Fact]
        public void PlaybackClockSeeksAndIgnoresStaleVideoPositionsUntilPlaybackRestarts()
        {
            var clock = new ClockService();
            var ticks = new List<TickEventArgs>();
            clock.Tick += (s, e) => ticks.Add(e);
            var seek = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);

            clock.MoveToPosition(seek);
            clock.UpdateTick(seek.AddHours(-1));
            clock.StartAcceptTickUpdates();
            clock.UpdateTick(seek.AddSeconds(2));

            Assert.Equal(new[] { (seek, false), (seek.AddSeconds(2), true) }, ticks.Select(t => (t.Position, t.IsContinuation)));
            Assert.Equal(seek.AddSeconds(2), clock.Position);
        }
    }
}
