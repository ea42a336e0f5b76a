namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.StreamingSessions.Private;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Recordings.Profiles;
    using CameraCompanion.Recordings.Profiles.Settings;
    using CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate;
    using CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate;
    using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Settings;
    using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
    using Common.Settings;
    using Xunit;

    public class RecordingsProfilesTests
    {
        private const string Serial = "ACCC8E000011";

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

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private static StreamProfileClientWrapper Client()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
            var provider = new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null)));
            return new StreamProfileClientWrapper(new Axis.Vapix.StreamProfiles.StreamProfileClient(), new ToVapixDeviceConverter(provider, null, With(new UseHttp())));
        }

        private static ProfileSettingsControlViewModel Settings(StreamProfile high, StreamProfile low, ProfileSettingsChannel channel, DataRateChannel rates, VideoId highVideo)
        {
            var defaults = new DefaultStreamProfileService(With(new DefaultStreamProfileHighQuality()), With(new DefaultStreamProfileLowQuality()), null, null);
            var resolutions = new[] { new Resolution(1920, 1080), new Resolution(1280, 720), new Resolution(1280, 960), new Resolution(640, 360), new Resolution(640, 480), new Resolution(320, 240) };
            return new ProfileSettingsControlViewModel(
                new ProfileSettingsControlViewModelParameters(low, high, resolutions, highVideo, VideoId.New(), false, false),
                channel,
                new FrameRateViewModelFactory(defaults, p => new FrameRateViewModel(p)),
                r => new ResolutionViewModel(r),
                id => new BitrateViewModel(id, rates),
                id => new StorageEstimateViewModel(id, rates, new StorageSampleTimeProvider()),
                p => new MultistreamingControlViewModel(p, channel));
        }

        [Fact]
        public async Task ResolutionAndFrameRatePickedInTheVideoSettingsAreWrittenToTheCamerasProfile()
        {
            SimulatedDevices.Reset();
            var client = Client();
            var device = new CameraCompanion.Devices.Device(Serial, new NetworkCredential("root", "pass"));
            var high = new StreamProfile("ACC_High", "", "high", 15, new Resolution(1920, 1080), "h264", null, 30);
            var low = new StreamProfile("ACC_Low", "", "low", 5, new Resolution(640, 360), "h264", null);
            await client.CreateStreamProfilesAsync(device, new[] { high, low }, CancellationToken.None);
            var channel = new ProfileSettingsChannel();
            var picks = new List<ProfileData>();
            channel.Subscribe(picks.Add);
            var settings = Settings(high, low, channel, new DataRateChannel(), VideoId.New());

            // As in the dialog's list, the pick deselects the former one. A 4:3 high resolution offers
            // only 4:3 low resolutions, the largest picked first.
            foreach (var resolution in settings.HighResolutions)
            {
                resolution.IsSelected = resolution.Resolution.Equals(new Resolution(1280, 960));
            }

            settings.HighFrameRateViewModel.IsMaxFrameRate = true;
            await client.UpdateStreamProfileAsync(device, settings.GetNewHighStreamProfile(), CancellationToken.None);
            await client.UpdateStreamProfileAsync(device, settings.GetNewLowStreamProfile(), CancellationToken.None);
            var written = (await client.GetStreamProfilesAsync(device, new[] { "ACC_High", "ACC_Low" }, CancellationToken.None)).ToDictionary(p => p.Name);

            Assert.Equal(new[] { "640x480", "320x240" }, settings.LowResolutions.Select(r => r.Resolution.ToString()));
            Assert.Equal((1280, 960, 0), (written["ACC_High"].VideoResolution.Width, written["ACC_High"].VideoResolution.Height, written["ACC_High"].FrameRate));
            Assert.Equal((640, 480, 5), (written["ACC_Low"].VideoResolution.Width, written["ACC_Low"].VideoResolution.Height, written["ACC_Low"].FrameRate));
            Assert.Contains(picks, p => p.Resolution.Equals(new Resolution(640, 480)) && p.FrameRate == 5);
            Assert.Equal((new Resolution(1280, 960), 0), (picks.Last().Resolution, picks.Last().FrameRate));
        }

        [Fact]
        public void AnUnlimitedHighFrameRateFallsBackToTheDefaultOnDevicesWithoutUnlimitedSupport()
        {
            var defaults = new DefaultStreamProfileService(With(new DefaultStreamProfileHighQuality()), With(new DefaultStreamProfileLowQuality()), null, null);
            var factory = new FrameRateViewModelFactory(defaults, p => new FrameRateViewModel(p));

            var sultan = factory.CreateHighFrameRateViewModel(0, isSultanDevice: true);
            sultan.IsMaxFrameRate = true;

            Assert.Equal((false, 15), (sultan.IsMaxFrameRate, sultan.GetFrameRate()));
            Assert.Equal(0, factory.CreateHighFrameRateViewModel(0, isSultanDevice: false).GetFrameRate());
        }

        [Fact]
        public void TheBitrateShownIsTheDataRateOfItsOwnVideoInBits()
        {
            var rates = new DataRateChannel();
            var highVideo = VideoId.New();
            var bitrate = new BitrateViewModel(highVideo, rates);
            bitrate.OnLoaded();

            rates.OnNext(new VideoDataRate(VideoId.New(), 500));
            rates.OnNext(new VideoDataRate(highVideo, 1000));
            Thread.Sleep(1500);
            Assert.Equal(8000, bitrate.Bitrate);
            rates.OnNext(new VideoDataRate(highVideo, 0));
            Assert.Equal(0, bitrate.Bitrate);
        }
    }
}
