namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reactive.Concurrency;
    using System.Threading;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
    using CameraCompanion.Devices.CollectionChanges.Private;
    using CameraCompanion.LiveView.Thumbnails.Private;
    using CameraCompanion.Media.Status.Private;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Thumbnails.Private;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Settings;
    using Common.Settings;
    using Xunit;

    /// <summary>The recordings workspace's camera strip on the site's camera list and the playback service. (Its export view model returns WPF Visibility values, which do not load here.)</summary>
    public class RecordingsWorkspaceTests
    {
        private static readonly Camera Door = new Camera(CameraId.NewId(), "Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);
        private static readonly Camera Yard = new Camera(CameraId.NewId(), "Yard", "ACCC8E000012", new NetworkCredential("root", "pass"), 0);
        private readonly ClockService clock = new ClockService();
        private readonly ScheduleAggregator aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
        private readonly NoSearch search = new NoSearch();
        private readonly DeviceCollectionChangeMediator cameraList = new DeviceCollectionChangeMediator();
        private readonly PlaybackService playback;

        public RecordingsWorkspaceTests()
        {
            PlaybackService service = null;
            service = new PlaybackService(new ScheduleService(aggregator, search, new Lazy<IPlaybackService>(() => service)), clock);
            playback = service;
        }

        [Fact]
        public void TheCameraStripFollowsTheSitesCamerasAndChoosesThePlaybackCamera()
        {
            var thumbnails = new ThumbnailDisplayService(With(new ShowVideoInThumbnails()));
            var strip = new CameraSelectionControlViewModel(playback, thumbnails, cameraList, new Immediate(),
                isThumbnail => new PlaybackStatusControlViewModel(isThumbnail, new NoStreaming()),
                (status, camera) => new ItemPlaybackControlViewModel(playback, null, status, p => null, thumbnails, clock, camera));

            cameraList.NotifyAdding(new[] { Door, Yard });
            cameraList.NotifyAdded(new[] { Door, Yard });
            strip.SelectedCamera = strip.Cameras[1];
            Assert.Equal(("Door,Yard", Yard, "Yard"), (string.Join(",", strip.Cameras.Select(c => c.CameraName)), playback.SelectedCamera, strip.SelectedCameraName));

            cameraList.NotifyReordered(new[] { Yard, Door });
            playback.SetSelectedCamera(Door);
            Assert.Equal(("Yard", "Door"), (strip.Cameras[0].CameraName, strip.SelectedCamera.CameraName));

            cameraList.NotifyRemoving(new[] { Door });
            Assert.Equal("Yard", strip.Cameras.Single().CameraName);
            Assert.Null(strip.SelectedCamera);
        }

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class Immediate : ISchedulerProvider
        {
            public IScheduler GetScheduler() => Scheduler.Immediate;
        }

        /// <summary>The recording search (not run here: the strip needs no recordings).</summary>
        private class NoSearch : IRecordingSearchService
        {
            public event EventHandler<SearchStartedEventArgs> SearchStarted { add { } remove { } }

            public void Search(DateTimeInterval interval, CancellationToken ct) => throw new NotSupportedException();
        }

        private class NoStreaming : IStreamingSessionService
        {
            public event EventHandler<StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }

            public event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }

            public IPEndPoint GetConnectionEndPoint() => null;

            public void RegisterConnectionPoint(ConnectionPoint connectionPoint) { }

            public void UnregisterConnectionPoint(ConnectionPoint connectionPoint) { }
        }
    }
}
