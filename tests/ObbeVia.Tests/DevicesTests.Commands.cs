using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Param;
using Axis.Vapix.Recordings;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Rotation.Private;
using CameraCompanion.Common.Delay;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Devices.Nvr.Authentication.Private;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh.Private;
using CameraCompanion.Devices.Restart.Private;
using CameraCompanion.Devices.Restore.Private;
using CameraCompanion.Metadata.SystemReady.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Info.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.Net;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class DevicesCommandsTests
    {
        private const string Camera = "ACCC8E000011";
        private const string Recorder = "ACCC8E000099";
        private static readonly NetworkCredential Root = new NetworkCredential("root", "pass");
        private readonly Store store = new Store();

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(store);
            return setting;
        }

        /// <summary>The devices' connection data (every simulated device over HTTP) and the program's conversion to the stand-in's devices.</summary>
        private (DeviceConnectionInfoCache, ToVapixDeviceConverter) Connections()
        {
            var cache = new DeviceConnectionInfoCache();
            foreach (var d in SimulatedDevices.All)
            {
                cache.AddOrUpdate(new DeviceConnectionInfo(d.SerialNumber, d.Address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            }

            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            return (cache, new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttpSetting())));
        }

        /// <summary>The restarter as the program joins it (recorder connectivity, rediscovery, system ready), with short waits.</summary>
        private static DeviceRestarter Restarter(DeviceConnectionInfoCache cache, ToVapixDeviceConverter converter)
        {
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var connectivity = new ConnectivityService(null, null,
                new NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), converter, null), converter), cache, provider, null, null);
            var rediscovery = new RediscoveryService(null, cache, connectivity, new ShortDelay(), new Common.SystemServices.TimeSource(),
                new SystemReadyService(null, null, null, new ShortDelay()));
            return new DeviceRestarter(new MaintenanceClientWrapper(new MaintenanceClient(), converter), new ShortDelay(), rediscovery);
        }

        [Fact]
        public async Task Restart_Recorder_WaitsUntilItAnswers_AndRefusedCredentialsAfterwardsThrow()
        {
            SimulatedDevices.Reset();
            var (cache, converter) = Connections();
            var restarter = Restarter(cache, converter);

            await restarter.RestartAsync(ProductType.PritaRo, new Device(Recorder, Root), CancellationToken.None);

            Assert.Equal(1, SimulatedDevices.TryFindBySerialNumber(Recorder).RestartCount);
            await Assert.ThrowsAsync<InvalidCredentialsException>(() =>
                restarter.WaitForDeviceRestartAsync(ProductType.PritaRo, new Device(Recorder, new NetworkCredential("root", "wrong")), CancellationToken.None));
        }

        /// <summary>
        /// A recorder that the network search keeps finding at an address where it gives no contact: the wait for it ends with
        /// no contact when polling times out, and the rediscovery, which keeps finding it, stops with it.
        /// </summary>
        [Fact]
        public async Task WaitForDevice_RecorderFoundWhereItGivesNoContact_EndsWhenPollingTimesOut()
        {
            SimulatedDevices.Reset();
            var (cache, converter) = Connections();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder, "127.0.0.200", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var connectivity = new ConnectivityService(null, null,
                new NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), converter, null), converter), cache, provider, null, null);
            var rediscovery = new RediscoveryService(new FoundAt("127.0.0.200"), cache, connectivity, new ShortDelay(), new ShortTimeout(), null);

            using (var caller = new CancellationTokenSource())
            {
                var wait = rediscovery.WaitForDeviceAsync(ProductType.PritaRo, new Device(Recorder, Root), caller.Token);
                var ended = await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(10))) == wait;
                caller.Cancel();

                Assert.True(ended);
                Assert.Equal(ConnectionStatus.NoContact, await wait);
            }
        }

        [Fact]
        public async Task FactoryDefault_Recorder_IsSetUpAgainWithTheDefaultAccount()
        {
            SimulatedDevices.Reset();
            var (cache, converter) = Connections();
            var service = new FactoryDefaultService(new MaintenanceClientWrapper(new MaintenanceClient(), converter), Restarter(cache, converter),
                new DeviceFactory(cache, null, null, (s, c) => new Device(s, c)), cache, new UsersClientWrapper(new UsersClient(), converter));

            await service.FactoryDefaultAsync(new Device(Recorder, Root), ProductType.PritaRo, CancellationToken.None);

            var recorder = SimulatedDevices.TryFindBySerialNumber(Recorder);
            Assert.Equal("root", Assert.Single(recorder.Users).Name);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task RefreshDevice_ReadsTheModelAndRotationSupportFromTheCamera()
        {
            SimulatedDevices.Reset();
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            list.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, Camera, 0) });
            var cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                                            Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var (_, converter) = Connections();
            var info = new DeviceInfoCache(new DeviceInfoParser(new VapixParametersParser(In(new ConfigureHdmiSetting()))), new TaskCache<string, DeviceInfo>(new Common.SystemServices.TimeSource()));
            var rotation = new RotationSupportCache(new TaskCache<string, bool>(new Common.SystemServices.TimeSource()));
            var plugin = new ParameterCachePlugin(new ParamClientWrapper(new ParamClient(), converter), cameras, new ICameraParameterCache[0], new IDeviceParameterCache[] { info, rotation });
            var refresh = new RefreshDeviceOperation(new CacheRefreshService(new DeviceCacheService(new IDeviceCachePlugin[0]),
                new CameraCacheService(cameras, new ICachePlugin[] { plugin }, new ConfigurationLocker<Camera>()), new RemovingCancellationProvider(changes, changes)));

            await refresh.RunAsync(new Device(Camera, Root));
            Assert.Equal("M3106-L Mk II", (await info.GetDeviceInfoAsync(Camera)).ModelName);
            Assert.True(await rotation.HasRotationSupportAsync(Camera));

            SimulatedDevices.TryFindBySerialNumber(Camera).SetParameter("Properties.Image.Rotation", "0");
            await refresh.RunAsync(new Device(Camera, Root));
            Assert.False(await rotation.HasRotationSupportAsync(Camera));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Discovery_Bonjour_FindsTheSimulatedCamerasAndRecorder()
        {
            SimulatedDevices.Reset();
            using (var responder = new SimulatedDiscoveryResponder())
            {
                responder.Start();
                var bonjour = new BonjourService(new BonjourParser(), new NetworkHelper(),
                    new IBonjourSearchInfo[] { new BonjourCameraSearchInfo(), new BonjourNasSearchInfo(), new BonjourPritaRoSearchInfo() }, new DiscoveryMediator());
                var found = new ConcurrentDictionary<string, DiscoveredDevice>();
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                {
                    await bonjour.SearchAsync(d => found[d.Identifier] = d, new[] { DeviceType.Camera, DeviceType.PritaRo }, cts.Token);
                }

                Assert.Equal(SimulatedDevices.All.Select(d => d.SerialNumber).OrderBy(s => s), found.Keys.OrderBy(s => s));
                Assert.Equal("127.0.0.11", found[Camera].Ipv4Address);
                Assert.Equal(DeviceType.PritaRo, found[Recorder].DeviceType);
            }
        }

        /// <summary>Waits of the restart and rediscovery steps (seconds to minutes on real devices) cut to a few milliseconds.</summary>
        private class ShortDelay : IDelayService
        {
            public Task WaitAsync(TimeSpan time) => WaitAsync(time, CancellationToken.None);

            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.Delay(TimeSpan.FromMilliseconds(Math.Min(time.TotalMilliseconds, 20)), ct);
        }

        /// <summary>The network search: finds every device at one address (after a short search), nothing once cancelled.</summary>
        private class FoundAt : IDiscoveryService
        {
            private readonly string address;

            public FoundAt(string address) => this.address = address;

            public async Task<DiscoveredDevice> TryFindDeviceAsync(string serialNumber, CancellationToken ct, TimeSpan? timeout = null)
            {
                await Task.Delay(1);
                return ct.IsCancellationRequested ? null : new DiscoveredDevice(serialNumber, address, 80, serialNumber, DeviceType.PritaRo);
            }

            public Task<DiscoveredDevice> TryFindDeviceAsync(string address, TimeSpan? timeout = null) => throw new NotSupportedException();
            public Task GetCameraDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct) => throw new NotSupportedException();
            public Task GetDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct) => throw new NotSupportedException();
            public Task GetNasDevicesAsync(Action<DiscoveredDevice> progress, CancellationToken ct) => throw new NotSupportedException();
            public Task GetNvrDevicesAsync(Action<DiscoveredDevice> progress, DiscoveryTypes discoveryTypes, CancellationToken ct) => throw new NotSupportedException();
        }

        /// <summary>The connectivity timeouts (minutes on real devices) cut to a fraction of a second.</summary>
        private class ShortTimeout : System.ITimeSource
        {
            public TimeZoneInfo LocalTimeZoneInfo => TimeZoneInfo.Local;
            public DateTime GetLocalTime() => DateTime.Now;
            public DateTime GetUtcTime() => DateTime.UtcNow;
            public CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime) => new CancellationTokenSource(TimeSpan.FromMilliseconds(300));
        }

        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
