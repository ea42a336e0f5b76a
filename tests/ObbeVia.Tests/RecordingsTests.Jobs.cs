namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.Applications;
    using Axis.Vapix.Param;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.Private;
    using CameraCompanion.Common.Delay;
    using CameraCompanion.Configuration.Caching;
    using CameraCompanion.Configuration.Caching.Private;
    using CameraCompanion.Devices.Applications.Private.Characteristics;
    using CameraCompanion.Devices.Applications.Vmd4;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Cache.Private;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Devices.CollectionChanges.Private;
    using CameraCompanion.Devices.TiltOrientations;
    using CameraCompanion.Devices.TiltOrientations.Private;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.ActionRules.Private;
    using CameraCompanion.Recordings.MotionDetection;
    using CameraCompanion.Recordings.MotionDetection.Private;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
    using CameraCompanion.Recordings.RecordedVideoProvider.Private;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Sites.Private;
    using CameraCompanion.Sites.Private.NorraRia;
    using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
    using CameraCompanion.Wrappers.Vapix.Application.Private;
    using CameraCompanion.Wrappers.Vapix.Param;
    using Common.FileSystem;
    using CameraCompanion.LiveView.Thumbnails.Private;
    using CameraCompanion.Media.Status.Private;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.Audio;
    using CameraCompanion.Recordings.Export.Private.RecordingExport;
    using CameraCompanion.Recordings.Export.Private.RecordingExport.Private;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Private;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Recordings.ToolBar.Private;
    using CameraCompanion.Settings;
    using Xunit;

    // The recordings page's jobs, through the page's view models and the services the container joins to them. The page's
    // date picker, export and page view models hold WPF types (key gestures, Visibility, GridLength) that do not load
    // here: their jobs run from the call each makes (the date picker's day search, the export's export with progress
    // and cancel).

    public partial class RecordingsSearchTests
    {
        [Fact]
        public async Task AChosenDaysSearchReachesPlaybackAndTheExportSpan()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var door = AddCamera("ACCC8E000011", "127.0.0.11");
            var search = Service();
            // In the program's order: the playback's schedule service subscribes to the search before the export's clip service.
            var aggregator = new ScheduleAggregator(new RecordingScheduler(new RecordingClipComparer()), clips => new Schedule(clips));
            PlaybackService playback = null;
            playback = new PlaybackService(new ScheduleService(aggregator, search, new Lazy<IPlaybackService>(() => playback)), new ClockService());
            var export = new RecordingClipService(search, aggregator);
            var done = new TaskCompletionSource<SearchStatusEventArgs>();
            aggregator.SearchStatusUpdated += (s, e) => { if (e.SearchStatus == SearchStatus.Completed) done.TrySetResult(e); };
            playback.SetSelectedCamera(door);

            // The date picker searches the local day it shows: here the day before yesterday.
            var day = DateTime.Today.AddDays(-2);
            var interval = new DateTimeInterval(day.ToUniversalTime(), day.AddDays(1).ToUniversalTime());
            search.Search(interval, CancellationToken.None);

            Assert.Equal(SchedulerResult.RecordingsFound, (await done.Task).SchedulerResult);
            var clips = aggregator.TryGetSchedule(door.Id).TimelineClips;
            Assert.All(clips, c => Assert.True(c.ClipStartTime >= interval.Start && c.ClipStopTime <= interval.End));
            Assert.True(export.CanExport(door.Id, new DateTimeInterval(clips[1].ClipStartTime, clips[1].ClipStopTime)));
        }
    }

    public partial class RecordingsPlaybackTests
    {
        [Fact]
        public async Task PlayingAtTheSpeedPickedOnTheSliderReachesTheVideoAndMutesItsSound()
        {
            var status = new PlaybackStatusControlViewModel(false, new NoStreaming());
            var main = new MainPlaybackControlViewModel(playback, new SyncDispatcher(), _ => status, NewVideo, With(new PreferHigherQualityVideo()),
                new ThumbnailDisplayService(With(new ShowVideoInThumbnails())), clock);
            var toolbar = new PlaybackToolBarViewModel(playback, new SyncDispatcher());
            // The volume goes to the played video, as the recordings page's UpdateVolume does.
            var volume = new PlaybackVolumeIndicatorViewModel(v => main.PlaybackVideoControlViewModel.Volume = v, playback, With(new PlaybackVolume()), With(new PlaybackMute()));
            main.OnLoaded();
            playback.SetSelectedCamera(Cam);
            await SearchYesterdayAsync();
            volume.OnLoaded();
            volume.Volume = 40;

            // The slider's steps are the toolbar's speeds: step 4 is 2x, the last step (6) 8x.
            // The service stores the speed, then its handlers give it to the video and the status and (last) mute the sound.
            toolbar.SpeedRatio = 4;
            var video = videos.Single();
            await WaitUntil(() => (video.SpeedRatio, (status.Status as PlaybackSpeedStatus)?.PlaybackSpeedText, volume.IsMuted, video.Volume) == (2.0, "2x", true, 0));
            toolbar.SpeedRatio = 6;
            await WaitUntil(() => video.SpeedRatio == 8);

            toolbar.SpeedRatio = toolbar.DefaultSpeedRatio;
            await WaitUntil(() => (video.SpeedRatio, volume.IsMuted, video.Volume) == (1.0, false, 40));
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(20);
            }

            Assert.True(condition());
        }
    }

    public partial class RecordingsExportTests
    {
        [Fact]
        public async Task AnExportCancelledFromItsProgressStopsAndLeavesNoTruncatedFile()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var cancellation = new CancellationTokenSource();
            // The progress dialog shows the reports; its cancel button cancels the export.
            var progress = new Axis.Core.Threading.Progress<double>(p => { if (p > 0.2) cancellation.Cancel(); });

            var result = await Service().ExportRecordingsAsync(new Dictionary<Camera, IList<RecordingClip>> { [Cam] = new[] { await ClipAsync(20) } },
                folder, null, progress, cancellation.Token);

            Assert.Equal(ExportResult.Canceled, result);
            Assert.Empty(Directory.GetFiles(folder));
        }

        private const string FisheyeSerial = "ACCC8E000014";

        /// <summary>
        /// The fisheye camera of the simulation: its mount comes to the playback view model and the export from the tilt
        /// orientation cache, refreshed from the camera's parameters, and its export is marked fisheye. (The playback view
        /// model's lens profile and dewarp data are WPF vectors, which do not load here.)
        /// </summary>
        [Fact]
        public async Task TheFisheyeCameraIsMountedOnTheCeilingForPlaybackAndItsExportIsMarkedFisheye()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.14");
            var fisheye = new Camera(CameraId.NewId(), "Hall", FisheyeSerial, Cam.Credentials, 0);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(FisheyeSerial, "127.0.0.14", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, new Http());
            var tilt = new TiltOrientationCache();
            var caches = new ParameterCachePlugin(new ParamClientWrapper(new ParamClient(), converter), null, new ICameraParameterCache[] { tilt }, new IDeviceParameterCache[0]);
            caches.Initialize(new[] { fisheye });
            await caches.RefreshAsync(new[] { fisheye }, CancellationToken.None);
            Assert.Equal((TiltOrientation.Ceiling, TiltOrientation.NotApplicable), (await tilt.GetTiltOrientationAsync(fisheye.Id), await tilt.GetTiltOrientationAsync(Cam.Id)));

            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            await Service(tiltOrientations: tilt).ExportRecordingsAsync(new Dictionary<Camera, IList<RecordingClip>> { [fisheye] = new[] { await ClipAsync(1, "127.0.0.14") } }, folder, null);

            var text = Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(Directory.GetFiles(folder).Single()));
            Assert.Contains("Axis/IsFisheye=True", text);
            Assert.Contains("Axis/TiltOrientation=2", text);
        }

        private class Http : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public Http() : base(false)
            {
                SetSettingsService(new Store());
            }
        }
    }

    public partial class RecordingsTests
    {
        /// <summary>
        /// The recording settings of a camera that records no motion yet: the dialog's motion selection asks for the camera's
        /// motion recording type, which then is the one it supports, and saving installs that motion detection on it.
        /// </summary>
        [Fact]
        public async Task MotionSettingsOfACameraWithoutAMotionRuleOfferAndInstallTheMotionDetectionItSupports()
        {
            SimulatedDevices.Reset();
            var ct = CancellationToken.None;
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000013", "127.0.0.13", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, With(new UseHttp()));
            // No site is open, so the camera stores its own video.
            var provider = new RecordedVideoProviderService(new ConnectSiteService(new SiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, new DeviceCollectionChangeMediator(),
                new CameraCompanion.Devices.Private.DeviceFactory(connections, new SiteCredentials(), null, (serial, credential) => new CameraCompanion.Devices.Device(serial, credential)));
            var names = new RecordActionRuleNameBuilder(With(new CameraContinuousActionName()), With(new CameraMotionActionName()), With(new CameraContinuousActionRuleName()), With(new CameraMotionActionRuleName()), With(new CameraLowQualityActionRuleName()), provider);
            var parser = new RecordActionRuleParser(names, null);
            var rules = new CameraCompanion.Devices.ActionRules.Private.ActionRuleService(new ActionRuleClientWrapper(new ActionRuleClient(), converter), null, null, null, parser, names,
                new ActionRuleFilterer(With(new CameraMotionActionRuleName()), With(new CameraContinuousActionRuleName()), With(new CameraLowQualityActionRuleName()), With(new CameraLedActionRuleName()), names), converter, null, null);
            var parameters = new ParamClientWrapper(new ParamClient(), converter);
            var applications = new ApplicationClientWrapper(new ApplicationClient(), converter);
            var support = new VmdSupportService(With(new MinAcapVmd2()), With(new MinAcapVmd3()), With(new MinAcapVmd4()));
            var types = new MotionRecordingTypeService(rules, new SupportedMotionRecordingTypeService(support, parameters, new SingleSource()),
                parser, applications, new SingleSource(), provider);
            var lookup = new AcapCharacteristicsLookup(parameters);
            var apps = new VmdApplicationService(new Vmd2ApplicationService(applications, new ProgramResources(), new CameraCompanion.Recordings.MotionDetection.Private.Vmd2.XmlBuilder(), lookup, new NoDelay()),
                new Vmd3ApplicationService(applications, new ProgramResources(), new Vmd3Enabler(applications, new CameraCompanion.Recordings.MotionDetection.Private.Vmd3.XmlBuilder(), parameters), lookup, new NoDelay()),
                new Vmd4ApplicationService(applications, new ProgramResources(), new Vmd4AcapInfoBuilder(parameters), lookup, new NoDelay()), applications, lookup, parameters);
            var install = new VmdInstallationService(null, apps, null, null, rules, names, provider);

            Assert.Equal(RecordingType.Vmd4, await types.GetVideoMotionRecordingTypeAsync(Cam, ct));
            Assert.Equal((true, null), await install.InstallLatestSupportedVmdAsync(Cam.Device, new DeviceCapabilities(hasVmd4Support: true), ct));
            Assert.Equal(InstalledVmd.Vmd4, await apps.GetInstalledVmdAsync(Cam.Device, ct));

            // No VMD4 is bundled for the aarch64 camera: it ships with VMD4 running, which its install finds.
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var yard = new CameraCompanion.Cameras.Camera(CameraId.NewId(), "Yard", "ACCC8E000012", Root, 0);
            var capabilities = new DeviceCapabilitiesParser(support);
            Assert.Equal((true, null), await install.InstallLatestSupportedVmdAsync(yard.Device, capabilities.ParseValue(await parameters.GetParametersAsync(yard.Device, capabilities.RequestParameters, ct)), ct));

            // A camera that refuses the site's credentials gets nothing, and is not told it has motion detection.
            var refused = new CameraCompanion.Cameras.Camera(CameraId.NewId(), "Gate", "ACCC8E000013", Root, 0);
            Assert.False((await install.InstallLatestSupportedVmdAsync(refused.Device, new DeviceCapabilities(), ct)).isOk);
            Assert.Empty(SimulatedDevices.TryFind("127.0.0.13").Applications);
        }

        /// <summary>The entry assembly is the test runner here: this reads the program's (ObbeVia's) resources as AssemblyResourceLoader reads the entry assembly's.</summary>
        private class ProgramResources : IAssemblyResourceLoader
        {
            public Stream GetResourceStreamFromName(string resourceName)
            {
                var program = typeof(VmdApplicationService).Assembly;
                return program.GetManifestResourceStream(program.GetManifestResourceNames().First(r => r.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        /// <summary>The signed-in site's camera credentials.</summary>
        private class SiteCredentials : CameraCompanion.Sites.Access.INetworkCredentialsService
        {
            public System.Net.NetworkCredential GetCurrentUserCredentials() => Root;
        }

        internal class NoDelay : IDelayService
        {
            public Task WaitAsync(TimeSpan time) => Task.CompletedTask;

            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.CompletedTask;
        }
    }
}
