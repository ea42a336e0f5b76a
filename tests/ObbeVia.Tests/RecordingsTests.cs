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
    using CameraCompanion.Cameras.Private;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Devices.CollectionChanges.Private;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.ActionRules.Private;
    using CameraCompanion.Recordings.Export.Private.RecordingExport.Private;
    using CameraCompanion.Recordings.RecordedVideoProvider.Private;
    using CameraCompanion.Sites.Private;
    using CameraCompanion.Sites.Private.NorraRia;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
    using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
    using CameraCompanion.Recordings.MotionDetection.Vmd4;
    using CameraCompanion.Recordings.Schedules;
    using CameraCompanion.Recordings.Schedules.Private;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Settings;
    using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
    using CameraCompanion.Wrappers.Vapix.Vmd.Private;
    using Common.Settings;
    using Xunit;
    using Point = System.Windows.Point;

    public partial class RecordingsTests
    {
        private static readonly VapixDevice Camera = new VapixDevice("127.0.0.11", 80, new NetworkCredential("root", "pass"));

        private const string Serial = "ACCC8E000011";
        private static readonly NetworkCredential Root = new NetworkCredential("root", "pass");
        private static readonly CameraCompanion.Cameras.Camera Cam = new CameraCompanion.Cameras.Camera(CameraId.NewId(), "Door", Serial, Root, 0);

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        // The program's settings of this kind (Settings/ApplicationSettings.cs) are not built yet; same base and default.
        private class SiteName : ProductSetting<string>, IDefaultSiteName
        {
            public SiteName() : base(CameraCompanion.Properties.Resources.Default_CameraCompanion_Site_Name) { }
        }

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        /// <summary>The device facts the program reads from the camera's parameters (that cache is not built yet): one view, one port.</summary>
        private class SingleSource : IDeviceInfoCache
        {
            public Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber) => Task.FromResult(new DeviceInfo("M3106-L Mk II", false, false, 1, "9A1", CameraCompanion.Devices.ProductInfo.ProductType.Camera));

            public Task<DeviceInfo> GetDeviceInfoAsync(Device device) => GetDeviceInfoAsync(device.SerialNumber);
        }

        /// <summary>The program's conversion from a device to the simulated camera at its known address.</summary>
        private static ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, useHttp);
        }

        [Fact]
        public async Task AWeeklyScheduleIsWrittenToTheDeviceAndReadBack()
        {
            SimulatedDevices.Reset();
            var service = new RecordScheduleService(new ActionRuleClientWrapper(new Axis.Vapix.ActionRules.ActionRuleClient(), Converter()),
                new Rfc5545VeventConverter(new Rfc5545DateTimeConverter(), new Rfc5544RecurrenceRuleConverter()), null, new SingleSource());
            var days = new System.Collections.ObjectModel.ReadOnlyCollection<DayOfWeek>(new[] { DayOfWeek.Monday, DayOfWeek.Friday });

            var id = await service.AddRecordScheduleAsync(Cam.Device, new WeeklySchedule("Office", TimeSpan.FromHours(8), TimeSpan.FromHours(17.5), days, null));
            var read = (await service.ListRecordSchedulesAsync(Cam.Device, CancellationToken.None)).Single();

            Assert.Equal((id, "Office", TimeSpan.FromHours(8), TimeSpan.FromHours(17.5)), (read.Id, read.Name, read.StartTime, read.EndTime));
            Assert.Equal(days, read.Days);
            await service.RemoveRecordScheduleAsync(Cam.Device, id);
            Assert.Empty(await service.ListRecordSchedulesAsync(Cam.Device, CancellationToken.None));
        }

        [Fact]
        public async Task AScheduledContinuousRecordingIsWrittenAsAnActionRuleAndParsedBack()
        {
            SimulatedDevices.Reset();
            var ct = CancellationToken.None;
            var wrapper = new ActionRuleClientWrapper(new Axis.Vapix.ActionRules.ActionRuleClient(), Converter());
            // No site is open, so the camera stores its own video.
            var provider = new RecordedVideoProviderService(new ConnectSiteService(new SiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, new DeviceCollectionChangeMediator(), null);
            var names = new RecordActionRuleNameBuilder(With(new CameraContinuousActionName()), With(new CameraMotionActionName()), With(new CameraContinuousActionRuleName()), With(new CameraMotionActionRuleName()), With(new CameraLowQualityActionRuleName()), provider);
            var schedules = new RecordScheduleService(wrapper, new Rfc5545VeventConverter(new Rfc5545DateTimeConverter(), new Rfc5544RecurrenceRuleConverter()), names, new SingleSource());
            var scheduleId = await schedules.AddRecordScheduleAsync(Cam.Device, new WeeklySchedule("Nights", TimeSpan.FromHours(1), TimeSpan.FromHours(5), new System.Collections.ObjectModel.ReadOnlyCollection<DayOfWeek>(new[] { DayOfWeek.Sunday }), null));

            var rule = new RecordActionRuleBuilder(names, new RuleConditionExistService(), null, With(new DefaultMotionDetectionBufferDurations()))
                .CreateActionRule(Serial, 0, false, false, await wrapper.GetEventDescriptionsAsync(Cam.Device, ct), (await wrapper.GetActionTemplateIdsAsync(Cam.Device, ct)).ToList(), RecordingType.Continuous, "SD_DISK", "Quality", true, scheduleId);
            await wrapper.AddActionRuleAsync(Cam.Device, rule, ct);
            var read = await new RecordActionRuleParser(names, null).ParseContinuousActionRuleAsync(Serial, await wrapper.ListActionRulesAsync(Cam.Device, ct), 0, false, false);

            Assert.Equal(Serial, provider.Get(Serial));
            Assert.Equal((RecordingType.Continuous, "SD_DISK", true, "Quality", 0, 0), (read.RecordingType, read.StorageId, read.IsEnabled, read.StreamProfileName, read.PreBuffer, read.PostBuffer));
            Assert.Equal(new[] { scheduleId }, read.ActiveScheduleIds);
            Assert.Empty(await schedules.GetOtherVideoSourcesActiveScheduleIdsAsync(Cam.Device, Cam, ct));
        }

        [Fact]
        public async Task TheBuffersOfARecordingConfigurationReachTheRuleOnTheDevice()
        {
            SimulatedDevices.Reset();
            var ct = CancellationToken.None;
            var wrapper = new ActionRuleClientWrapper(new Axis.Vapix.ActionRules.ActionRuleClient(), Converter());
            var provider = new RecordedVideoProviderService(new ConnectSiteService(new SiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, new DeviceCollectionChangeMediator(), null);
            var names = new RecordActionRuleNameBuilder(With(new CameraContinuousActionName()), With(new CameraMotionActionName()), With(new CameraContinuousActionRuleName()), With(new CameraMotionActionRuleName()), With(new CameraLowQualityActionRuleName()), provider);
            var parser = new RecordActionRuleParser(names, null);
            var builder = new RecordActionRuleBuilder(names, new RuleConditionExistService(), null, With(new DefaultMotionDetectionBufferDurations()));
            var filterer = new ActionRuleFilterer(With(new CameraMotionActionRuleName()), With(new CameraContinuousActionRuleName()), With(new CameraLowQualityActionRuleName()), With(new CameraLedActionRuleName()), names);
            var rules = new CameraCompanion.Devices.ActionRules.Private.ActionRuleService(wrapper, null, null, null, parser, names, filterer, Converter(), builder, new CameraCompanion.Devices.ActionRules.Private.ActionRuleHelper(null, null));
            var service = new ScheduledRecordingService(builder, parser, names, rules, null, wrapper, null, null, null, null, provider, Converter(), null);

            await service.UpdateRecordConfigurationAsync(Cam.Device, Cam.Device, null, 0, new ScheduledRecordConfiguration(RecordingType.Continuous, "SD_DISK", true, "Quality", null, 3, 7), false, false, ct);
            var read = await parser.ParseContinuousActionRuleAsync(Serial, await wrapper.ListActionRulesAsync(Cam.Device, ct), 0, false, false);

            Assert.Equal((3, 7), (read.PreBuffer, read.PostBuffer));
        }

        [Fact]
        public async Task Vmd4AreasAndFiltersAreWrittenToTheCameraAndReadBack()
        {
            SimulatedDevices.Reset();
            var service = new Vmd4ConfigurationService(new Vmd4ClientWrapper(new Axis.Vapix.Vmd.Vmd4Client(), Converter()), new SingleSource());
            var area = new[] { new Point(-0.5, -0.5), new Point(0.5, -0.5), new Point(0.5, 0.5), new Point(-0.5, 0.5) };
            var exclude = new[] { new[] { new Point(0, 0), new Point(0.25, 0), new Point(0.25, 0.25) } };

            await service.AddConfigurationAsync(Cam, new Vmd4Configuration(area, exclude, 3, 6, 12, 7, true, false, true), CancellationToken.None);
            var read = await service.GetConfigurationAsync(Cam, CancellationToken.None);

            Assert.Equal(area, read.DetectionArea);
            Assert.Equal(exclude, read.ExcludeAreas.Select(a => a.ToArray()));
            Assert.Equal((3, 6, 12, 7, true, false, true), (read.ShortLivedObjectsTime, read.SmallObjectsHeight, read.SmallObjectsWidth, read.SwayingObjectsDistance, read.ShortLivedObjectsFilterEnabled, read.SmallObjectsFilterEnabled, read.SwayingObjectsFilterEnabled));
        }

        [Fact]
        public async Task Vmd4GetsItsDefaultWhenAMultiViewCameraIsInstalled()
        {
            SimulatedDevices.Reset();
            var wrapper = new Vmd4ClientWrapper(new Axis.Vapix.Vmd.Vmd4Client(), Converter());
            var view = new CameraCompanion.SetupWizard.InstallCameras.InstallCamera("Door", Root, 0, false, true, 2, Serial, null, default, "M3106-L Mk II", "10.12.114", null, CameraCompanion.Devices.ProductInfo.ProductType.Camera);

            await new Vmd4ConfigurationService(wrapper, new SingleSource()).UpdateConfigurationAsync(new[] { view });

            Assert.Equal(new[] { 1 }, (await wrapper.GetConfigurationAsync(Cam.Device, CancellationToken.None)).Profiles.Select(p => p.Camera));
        }

        [Fact]
        public async Task VmdLiteGetsItsDefaultOnceAndKeepsWhatIsSetAfterwards()
        {
            SimulatedDevices.Reset();
            var service = new VmdLiteConfigurationService(new VmdLiteClientWrapper(new Axis.Vapix.Vmd.VmdLiteClient(), Converter()));
            var box = new[] { new Point(-0.4, -0.4), new Point(0.4, -0.4), new Point(0.4, 0.4), new Point(-0.4, 0.4) };

            await service.AddDefaultConfigurationIfMissingAsync(Cam, CancellationToken.None);
            var initial = await service.GetConfigurationAsync(Cam, CancellationToken.None);
            await service.SetConfigurationAsync(Cam, new VmdLiteConfiguration(box, new IEnumerable<Point>[0], 4, 8, 9, true, true), CancellationToken.None);
            await service.AddDefaultConfigurationIfMissingAsync(Cam, CancellationToken.None);
            var read = await service.GetConfigurationAsync(Cam, CancellationToken.None);

            Assert.Equal(VmdLiteConfigurationHelper.DefaultVmdLiteConfiguration.DetectionArea, initial.DetectionArea);
            Assert.Equal(box, read.DetectionArea);
            Assert.Equal((4, 8, 9), (read.ShortLivedObjectsTime, read.SmallObjectsHeight, read.SmallObjectsWidth));
        }

        [Fact]
        public async Task VmdLiteGetsItsDefaultForASecondSourceAndKeepsTheFirstSourcesSettings()
        {
            SimulatedDevices.Reset();
            var wrapper = new VmdLiteClientWrapper(new Axis.Vapix.Vmd.VmdLiteClient(), Converter());
            var service = new VmdLiteConfigurationService(wrapper);
            var second = new CameraCompanion.Cameras.Camera(CameraId.NewId(), "Door 2", Serial, Root, 1);
            var box = new[] { new Point(-0.4, -0.4), new Point(0.4, -0.4), new Point(0.4, 0.4), new Point(-0.4, 0.4) };

            await service.SetConfigurationAsync(Cam, new VmdLiteConfiguration(box, new IEnumerable<Point>[0], 4, 8, 9, true, true), CancellationToken.None);
            await service.AddDefaultConfigurationIfMissingAsync(second, CancellationToken.None);

            Assert.Equal(new[] { 1, 2 }, (await wrapper.GetConfigurationAsync(Cam.Device, CancellationToken.None)).Profiles.Select(p => p.Camera));
            Assert.Equal(box, (await service.GetConfigurationAsync(Cam, CancellationToken.None)).DetectionArea);
        }

        [Fact]
        public async Task OneDaysRecordingsOfACameraAreScheduledOntoTheTimeline()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var day = DateTime.UtcNow.Date.AddDays(-1);
            var interval = new DateTimeInterval(day, day.AddDays(1));
            var recordings = await ListedAsync(interval);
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
            Assert.True(schedule.IsPositionWithinAnyRecording(recordings[1].StartTime.AddSeconds(1)));
        }

        private static async Task<List<Recording>> ListedAsync(DateTimeInterval interval)
        {
            var listed = await new RecordingClient().ListRecordingsAsync(Camera, new SearchOptions(startTime: interval.Start, endTime: interval.End), CancellationToken.None);
            return listed.Select(r => new Recording(r.RecordingId, r.DiskId, r.VideoInfo.Width, r.VideoInfo.Height, 25f, r.StartTime.Value, r.StopTime.Value, RecordingCategory.Continuous, r.Status, r.Locked))
                .TrimOverlappingRecordings().ToList();
        }

        /// <summary>Hands the simulated camera's recordings to search subscribers as the program's search service does (that one is not built yet).</summary>
        private class DaySearch : IRecordingSearchService
        {
            public event EventHandler<SearchStartedEventArgs> SearchStarted;

            public void Search(DateTimeInterval interval, CancellationToken ct)
                => SearchStarted?.Invoke(this, new SearchStartedEventArgs(new Dictionary<CameraId, Task<RecordingSearchResult>> { [Cam.Id] = ListedAsync(interval).ContinueWith(t => new RecordingSearchResult(Cam.Id, interval, t.Result)) }, DateTime.UtcNow, interval));
        }

        [Fact]
        public async Task ASearchIsHandedToTheSchedulesAndPlayedOnTheClockRecordingByRecording()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var day = DateTime.UtcNow.Date.AddDays(-1);
            var clock = new ClockService();
            var search = new DaySearch();
            var aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
            PlaybackService playback = null;
            playback = new PlaybackService(new ScheduleService(aggregator, search, new Lazy<IPlaybackService>(() => playback)), clock);
            var triggers = new List<ScheduleTriggeredEventArgs>();
            var started = new TaskCompletionSource<bool>();
            playback.ScheduleTriggered += (s, e) => { triggers.Add(e); if (e.Trigger == ScheduleTrigger.StartPlayback) started.TrySetResult(true); };

            playback.SetSelectedCamera(Cam);
            Assert.Equal(ScheduleTrigger.NoRecordingAvailable, triggers.Single().Trigger);
            search.Search(new DateTimeInterval(day, day.AddDays(1)), CancellationToken.None);
            await started.Task;
            var clips = aggregator.TryGetSchedule(Cam.Id).TimelineClips;
            Assert.Equal((clips[0], clips[0].ClipStartTime), (triggers.Last().RecordingClip, triggers.Last().PlaybackStart));

            var seek = clips[1].ClipStartTime.AddSeconds(30);
            clock.MoveToPosition(seek);
            Assert.Equal((clips[1], seek), (triggers.Last().RecordingClip, triggers.Last().PlaybackStart));
            playback.JumpForward();
            Assert.Equal(seek.AddSeconds(10), triggers.Last().PlaybackStart);
            playback.NotifyPlaybackEnded();
            Assert.Equal((clips[2], true), (triggers.Last().RecordingClip, triggers.Last().IsContinuation));
            clock.MoveToPosition(clips.Last().ClipStopTime.AddMinutes(1));
            Assert.Equal(ScheduleTrigger.NoRecordingAvailable, triggers.Last().Trigger);
        }

        [Fact]
        public async Task AnExportSpanTakesTheClipsRecordedWithinItOnceTheSearchIsDone()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var day = DateTime.UtcNow.Date.AddDays(-1);
            var search = new DaySearch();
            var aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
            // In the program's order: the playback's schedule service subscribes to the search first.
            new ScheduleService(aggregator, search, new Lazy<IPlaybackService>(() => null));
            var export = new RecordingClipService(search, aggregator);
            var completed = new TaskCompletionSource<bool>();
            aggregator.SearchStatusUpdated += (s, e) => { if (e.SearchStatus == SearchStatus.Completed) completed.TrySetResult(true); };

            search.Search(new DateTimeInterval(day, day.AddDays(1)), CancellationToken.None);
            await completed.Task;
            var recorded = aggregator.TryGetSchedule(Cam.Id).TimelineClips;
            var span = new DateTimeInterval(recorded[0].ClipStartTime.AddSeconds(10), recorded[1].ClipStartTime.AddSeconds(20));
            var clips = export.GetExportClipsWithinInterval(Cam.Id, span).ToList();

            Assert.True(export.CanExport(Cam.Id, span));
            Assert.Equal((span.Start, span.End), (clips.First().ClipStartTime, clips.Last().ClipStopTime));
            Assert.False(export.CanExport(CameraId.NewId(), span));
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
