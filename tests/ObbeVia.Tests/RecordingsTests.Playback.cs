namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.UI.Mvvm;
    using Axis.UI.UIDispatcher;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;
    using AxisVideoElementLib;
    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.Thumbnails.Private;
    using CameraCompanion.Media.Status;
    using CameraCompanion.Media.Status.Private;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Private;
    using CameraCompanion.Recordings.Profiles.Settings;
    using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Recordings.Thumbnails.Private;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Recordings.Timeline.Private.Rendering;
    using CameraCompanion.Settings;
    using Common.Settings;
    using Telvonex.Dewarp;
    using Xunit;

    /// <summary>The playback views (main and thumbnail) on the playback service's schedules for the simulated camera's recordings.</summary>
    public partial class RecordingsPlaybackTests
    {
        private static readonly Camera Cam = new Camera(CameraId.NewId(), "Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);
        private readonly List<Video> videos = new List<Video>();
        private readonly ClockService clock = new ClockService();
        private readonly ScheduleAggregator aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
        private readonly DaySearch search = new DaySearch();
        private readonly PlaybackService playback;

        public RecordingsPlaybackTests()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            PlaybackService service = null;
            service = new PlaybackService(new ScheduleService(aggregator, search, new Lazy<IPlaybackService>(() => service)), clock);
            playback = service;
        }

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private IPlaybackVideoControlViewModel NewVideo(PlaybackVideoParameters p)
        {
            var video = new Video { Camera = p.Camera, Clip = p.RecordingClip };
            videos.Add(video);
            return video;
        }

        private async Task<IList<RecordingClip>> SearchYesterdayAsync()
        {
            var done = new TaskCompletionSource<bool>();
            aggregator.SearchStatusUpdated += (s, e) => { if (e.SearchStatus == SearchStatus.Completed) done.TrySetResult(true); };
            var day = DateTime.UtcNow.Date.AddDays(-1);
            search.Search(new DateTimeInterval(day, day.AddDays(1)), CancellationToken.None);
            await done.Task;
            return aggregator.TryGetSchedule(Cam.Id).TimelineClips;
        }

        [Fact]
        public async Task TheMainPlaybackViewPlaysTheScheduledClipSeeksWithinItFollowsTheSpeedAndStopsPastTheRecordings()
        {
            var status = new PlaybackStatusControlViewModel(false, new NoStreaming());
            var main = new MainPlaybackControlViewModel(playback, new SyncDispatcher(), _ => status, NewVideo, With(new PreferHigherQualityVideo()),
                new ThumbnailDisplayService(With(new ShowVideoInThumbnails())), clock);
            main.OnLoaded();
            playback.SetSelectedCamera(Cam);
            Assert.IsType<NoRecordingAvailableStatus>(status.Status);

            var clips = await SearchYesterdayAsync();
            var video = videos.Single();
            Assert.Equal((Cam, clips[0].RecordingId, clips[0].ClipStartTime - clips[0].RecordingStartTime), (video.Camera, video.Clip.RecordingId, video.Position));
            video.Report(video.Position.Add(TimeSpan.FromSeconds(1)));
            Assert.Equal((video.AbsolutePosition, video.AbsolutePosition), (main.AbsolutePosition, clock.Position));

            playback.JumpForward();
            Assert.Equal((1, clips[0].ClipStartTime.AddSeconds(11)), (videos.Count, video.AbsolutePosition));

            playback.SpeedRatio = 2;
            Assert.Equal(2, video.SpeedRatio);
            Assert.Equal("2x", Assert.IsType<PlaybackSpeedStatus>(status.Status).PlaybackSpeedText);

            clock.MoveToPosition(clips.Last().ClipStopTime.AddMinutes(1));
            Assert.Null(main.PlaybackVideoControlViewModel);
            Assert.False(status.IsShowingVideo);
        }

        [Fact]
        public async Task AThumbnailOpensNoStreamWhileVideoInThumbnailsIsOff()
        {
            var clips = await SearchYesterdayAsync();
            var showVideo = With(new ShowVideoInThumbnails());
            showVideo.Value = false;
            var status = new PlaybackStatusControlViewModel(true, new NoStreaming());
            var item = new ItemPlaybackControlViewModel(playback, new SyncDispatcher(), status, NewVideo, new ThumbnailDisplayService(showVideo), clock, Cam);
            item.OnLoaded();

            playback.SetSelectedCamera(Cam, clips[0].ClipStartTime);

            Assert.Empty(videos);
            Assert.IsType<RecordingAvailableNoStreamingAllowedStatus>(status.Status);
        }

        [Fact]
        public async Task TheTimelineDrawsTheClipsInsideTheShownIntervalOnePixelAMinute()
        {
            var clips = await SearchYesterdayAsync();
            var shown = new DateTimeInterval(clips[1].ClipStartTime.AddSeconds(30), clips[2].ClipStopTime);

            var drawn = new GeometryCalculator().CalculateGeometryData(clips, shown, shown.Duration.TotalMinutes, 20).ToList();

            Assert.Equal(2, drawn.Count);
            Assert.Equal((0, clips[1].ClipLength.TotalMinutes - 0.5, 20), (drawn[0].Rectangle.X, drawn[0].Rectangle.Width, drawn[0].Rectangle.Height));
            Assert.Equal((clips[2].ClipStartTime - shown.Start).TotalMinutes, drawn[1].Rectangle.X, 6);
            Assert.Equal(RecordingCategory.Continuous, drawn[1].Category);
        }

        [Fact]
        public void DualStreamingFollowsTheHighResolutionPickedInTheOpenVideoSettingsDialogOnly()
        {
            var channel = new ProfileSettingsChannel();
            var multistreaming = new MultistreamingControlViewModel(new MultistreamingControlViewModelParameters(true, new Resolution(640, 480)), channel);
            multistreaming.OnLoaded();

            channel.OnNext(new ProfileData(new Resolution(1920, 1080), 25));
            Assert.True(multistreaming.IsSelectedResolutionHighEnoughForMultistream);
            channel.OnNext(new ProfileData(new Resolution(480, 360), 25));
            Assert.True(multistreaming.IsSelectedResolutionHighEnoughForMultistream);
            channel.OnNext(new ProfileData(new Resolution(1024, 768), 25));
            Assert.False(multistreaming.IsSelectedResolutionHighEnoughForMultistream);

            channel.OnCompleted();
            var next = new MultistreamingControlViewModel(new MultistreamingControlViewModelParameters(true, new Resolution(640, 480)), channel);
            next.OnLoaded();
            channel.OnNext(new ProfileData(new Resolution(1920, 1080), 25));
            Assert.Equal((false, true), (multistreaming.IsSelectedResolutionHighEnoughForMultistream, next.IsSelectedResolutionHighEnoughForMultistream));
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        /// <summary>Hands the simulated camera's recordings to search subscribers, as in RecordingsTests.</summary>
        private class DaySearch : IRecordingSearchService
        {
            public event EventHandler<SearchStartedEventArgs> SearchStarted;

            public void Search(DateTimeInterval interval, CancellationToken ct)
                => SearchStarted?.Invoke(this, new SearchStartedEventArgs(new Dictionary<CameraId, Task<RecordingSearchResult>> { [Cam.Id] = ListedAsync(interval).ContinueWith(t => new RecordingSearchResult(Cam.Id, interval, t.Result)) }, DateTime.UtcNow, interval));

            private static async Task<List<Recording>> ListedAsync(DateTimeInterval interval)
            {
                var listed = await new RecordingClient().ListRecordingsAsync(new VapixDevice("127.0.0.11", 80, new NetworkCredential("root", "pass")), new SearchOptions(startTime: interval.Start, endTime: interval.End), CancellationToken.None);
                return listed.Select(r => new Recording(r.RecordingId, r.DiskId, r.VideoInfo.Width, r.VideoInfo.Height, 25f, r.StartTime.Value, r.StopTime.Value, RecordingCategory.Continuous, r.Status, r.Locked))
                    .TrimOverlappingRecordings().ToList();
            }
        }

        private class SyncDispatcher : IDispatcherService
        {
            public void BeginDispatchOnUIThread(Action action) => action();

            public void DispatchOnUIThread(Action action) => action();

            public Task DispatchOnUIThreadAsync(Action action) => Task.Run(action);

            public Task<T> DispatchOnUIThreadAsync<T>(Func<T> function) => Task.Run(function);
        }

        private class NoStreaming : IStreamingSessionService
        {
            public event EventHandler<StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }

            public event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }

            public IPEndPoint GetConnectionEndPoint() => null;

            public void RegisterConnectionPoint(ConnectionPoint connectionPoint) { }

            public void UnregisterConnectionPoint(ConnectionPoint connectionPoint) { }
        }

        /// <summary>The playback video element's view model (it streams through the media player, which is not loaded here): keeps clip and position, reports positions.</summary>
        private class Video : ViewModelBase, IPlaybackVideoControlViewModel
        {
            public event EventHandler<EventArgs> PositionChanged;

            public event EventHandler<EventArgs> PlaybackEnded { add { } remove { } }

            public event EventHandler<EventArgs> Unloaded { add { } remove { } }

            public RecordingClip Clip { get; set; }

            public Camera Camera { get; set; }

            public ActualState ActualState { get; set; } = ActualState.Playing;

            public Uri ConnectionUrl { get; set; }

            public bool IsStreamError { get; set; }

            public TimeSpan Position { get; private set; }

            public DateTime AbsolutePosition => Clip.RecordingStartTime + Position;

            public RequestedState RequestedState { get; set; }

            public double SpeedRatio { get; set; }

            public int Volume { get; set; }

            public bool HasAudio { get; set; }

            public H264QualityMode QualityMode { get; set; }

            public bool IsDewarpEffectSupported => false;

            public DewarpData DewarpData => null;

            public TiltOrientation TiltOrientation { get; set; }

            public bool ReuseControl { get; set; }

            public bool DisableDewarpKeyboardCapturing => true;

            public TimeSpan? TimeSinceLastFrame => null;

            public bool IsPlayingRecording(RecordingClip other) => other.RecordingId == Clip.RecordingId;

            public void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition) => (Clip, Position) = (newRecordingClip, newPosition);

            public void ChangePosition(TimeSpan newPosition) => Position = newPosition;

            /// <summary>The player reports the position it has reached.</summary>
            public void Report(TimeSpan position)
            {
                Position = position;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
