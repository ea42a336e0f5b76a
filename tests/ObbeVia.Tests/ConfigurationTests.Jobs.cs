using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.AssignIP;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.FirmwareUpgrade;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Param;
using Axis.Vapix.Shares;
using Axis.Vapix.Simulation;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;
using CameraCompanion;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.CacheService.Private;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Configuration.NetworkSettings.Private.Service;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Attributes.Private;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Nvr.Private;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.ProductInfo.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks.Private;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.LogIn.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.MotionDetection.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.AssignIpClient.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.FirmwareUpgrade.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
using Common.FileSystem.Private;
using Common.Net;
using Common.Settings;
using Xunit;
using NvrSystemService = CameraCompanion.Devices.Nvr.System.Private.NvrSystemService;
using RecorderInfoWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper;
using Resources = CameraCompanion.Properties.Resources;
using StreamProfileClient = Axis.Vapix.StreamProfiles.StreamProfileClient;

namespace ObbeVia.Tests
{
    /// <summary>
    /// Configuration jobs on a site holding the simulated camera 127.0.0.11 and the simulated recorder:
    /// the add-share wizard's log-in, the recorder as the camera's storage, the cache refresh of the disks and the
    /// firmware dialog's recorder upgrade. The dialogs' views need WPF, so each job goes through what they call.
    /// </summary>
    public class ConfigurationJobsTests
    {
        private const string CameraSerial = "ACCC8E000011";
        private const string RecorderSerial = "ACCC8E000099";
        private static readonly CancellationToken None = CancellationToken.None;

        [Fact]
        public async Task ShareWizard_CredentialsPage_RefusesAWrongPassword_AndListsTheSharesOnRetry()
        {
            var site = new Site();
            await site.RecorderStorage().AddShareAsync(site.Recorder, new NvrNetworkShareParameters(CameraSerial, 0, "Door", null, "secret"), None);
            var page = new ShareCredentialsControlViewModel(false, new ListSharesClient(site.Connections, site.Devices, new NvrStorageClientWrapper(new StorageClient(), site.Converter)));
            await page.ApplyConfigurationResultAsync(new NetworkShareWizardConfiguration { Device = new NetworkStorageDeviceViewModel(false, new NetworkShareDevice(null, "127.0.0.19", null), null) });
            page.UserName = "root";
            page.Password = "wrong";

            Assert.False(await page.OnNavigatingToNextAsync());
            Assert.Equal(Resources.ListShares_WrongUserNamePassword, page.StatusText);

            page.Password = "pass";
            Assert.True(await page.OnNavigatingToNextAsync());
            var configuration = new NetworkShareWizardConfiguration();
            page.AppendConfigurationResult(configuration);
            Assert.Equal(CameraSerial, Assert.Single(configuration.ShareNames));
        }

        /// <summary>
        /// The recorder makes the camera's share and share user (as its share installation does); the camera
        /// records to it once it mounts, and a mount that failed (a wrong share password) leaves nothing in the way
        /// of the retry.
        /// </summary>
        [Fact]
        public async Task RecorderAsStorage_TheCameraMountsItsShare_AfterAFailedMountIsRetried()
        {
            var site = new Site();
            var recorderStorage = site.RecorderStorage();
            Assert.True(await recorderStorage.CreateStorageDeviceAsync(site.Recorder, CameraSerial, None));
            var share = await recorderStorage.AddShareAsync(site.Recorder, new NvrNetworkShareParameters(CameraSerial, 0, "Door", null, "secret"), None);
            var shares = new NetworkShareService(new ShareClient(), site.Converter, null, site.Attributes);
            var nas = new NasService(new NvrApi(site.BrandClient(), null, null, null, null, new NvrHostAddressResolver(null), new SecurityModeService(null, null, null), null));
            var storage = new StorageConfigurationService(null, site.Disks, shares, new PrepareStorageService(site.Disks, shares), nas, null);
            var camera = site.Cameras.Cameras.Single();
            StorageConfiguration ShareWith(string password)
                => new StorageConfiguration(new NetworkShareInfo("ACC_Share", "127.0.0.19", share.SharePath, share.UserName, password), false) { CleanUpMaxAgeForDisk = 14 };

            await Assert.ThrowsAsync<StorageConfigurationException>(() => storage.SetStorageConfigurationAsync(ShareWith("wrong"), camera, None));
            var recording = await storage.SetStorageConfigurationAsync(ShareWith("secret"), camera, None);

            Assert.Equal((Disk.NetworkShareId, DiskStatus.Mounted, 14), (recording.Disk.Id, recording.Disk.Status, recording.Disk.CleanupMaxAge));
            Assert.True(recording.IsAutoConfigurable);
        }

        /// <summary>
        /// The camera's storage moved off the recorder: the stream-storage uninstall removes the camera's stream profiles
        /// that the wizard put on the recorder, naming the recorder as the uninstall does (a Device made from its serial).
        /// </summary>
        [Fact]
        public async Task StreamStorageUninstall_RemovesTheCamerasStreamProfilesFromTheRecorder()
        {
            var site = new Site();
            var store = new Store(new Dictionary<object, object>());
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => site.Provider), new DeviceInfoCache(null, null), In(new UseHttp()));
            var defaults = new DefaultStreamProfileService(In(new DefaultStreamProfileHighQuality()), In(new DefaultStreamProfileLowQuality()), site.Connections, new TunnelService(site.Connections, site.Cameras));
            var wrapper = new StreamProfileClientWrapper(new StreamProfileClient(), converter);
            var profiles = new StreamProfileService(site.Connections, new StreamProfileServiceV1(wrapper), new StreamProfileServiceV2(wrapper), wrapper, defaults);
            var recorderProfiles = new NvrStreamProfilesCache(wrapper, site.Nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>());
            var camera = site.Cameras.Cameras.Single();
            var onRecorder = await defaults.GetDefaultHighStreamProfileAsync(await converter.ToVapixCameraAsync(camera));
            await profiles.CreateStreamProfilesAsync(site.Recorder, false, new[] { onRecorder }, None);
            recorderProfiles.Initialize(RecorderSerial);
            await recorderProfiles.RefreshAsync(RecorderSerial, None);
            var service = new StreamProfilesConfigurationService(null, profiles, converter,
                new StreamProfilesCacheService(site.Cameras, site.Nvrs, defaults, new StreamProfilesCache(null, null, null, null, null), recorderProfiles, converter), null);

            await service.RemoveStreamProfilesAsync(site.Devices.Create(RecorderSerial), camera, None);

            Assert.Null(await profiles.TryGetStreamProfileAsync(site.Recorder, onRecorder.Name, None));
        }

        [Fact]
        public async Task CacheRefresh_FillsTheCameraDisks_ThatTheStorageChecksRead()
        {
            var site = new Site();
            var disks = new DiskCapabilitiesCache(site.Disks, new TaskCache<string, CameraCompanion.Devices.Storage.Disks.DiskCapabilitiesInfo>(new Common.SystemServices.TimeSource()), site.Users, site.Cameras);
            var caches = new CameraCacheService(site.Cameras, new ICachePlugin[] { disks }, new ConfigurationLocker<Camera>());
            caches.Initialize(site.Cameras.Cameras);

            await caches.RefreshAsync(CameraSerial, false, None);

            var info = await disks.GetDiskInfoAsync(CameraSerial);
            Assert.True(info.SuccessfullyRetrievedDisks);
            Assert.Contains(info.DiskCapabilities.Keys, disk => disk.Id == Disk.SDCardId);
        }

        /// <summary>
        /// The firmware dialog lists the recorder (its model from the brand lookup) when the firmware server has a
        /// newer release for it, and its upgrade (as the dialog's upgrade list builds it) installs that release.
        /// </summary>
        [Fact]
        public async Task FirmwareDialog_ListsTheRecorderByItsBrandModel_AndUpgradesIt()
        {
            var site = new Site();
            var catalog = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(catalog, "S3008 Recorder"));
            File.WriteAllText(Path.Combine(catalog, "S3008 Recorder", "10.12.1.bin"), "JFFSID=\"10.12.1\" R01");
            FirmwareService.CatalogFolder = catalog;
            try
            {
                var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService());
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), new ClientCredentialsService()));
                var models = await site.RecorderModelsAsync();
                var monitored = new MonitoredDevices();
                monitored.Add(RecorderSerial);
                monitored.Update(RecorderSerial, ConnectionStatus.Ok);
                var changes = new DeviceCollectionChangeMediator();
                var upgrades = new FirmwareUpgradeInfoService(tokens, new CachedFirmwareService(new FirmwareService(), tokens),
                    new DeviceModelService(new DeviceInfoCache(null, null), new FirmwareVersionCache(null, null), site.Cameras, models), new LogOutService(null, site.Session, null),
                    new ConnectionStatusService(monitored, null, changes, new CameraErrorService(null), new NoStreaming()), changes, new StorageChangedMediator(), new DeviceService(site.Cameras, site.Recorders));

                var recorder = Assert.Single(await upgrades.GetAvailableUpgradesAsync());
                Assert.Equal((RecorderSerial, "S3008 Recorder", ProductType.PritaRo, "10.12.1"), (recorder.Device.SerialNumber, recorder.ModelName, recorder.ProductType, recorder.LatestFirmwareVersion.Version.ToString()));

                var files = new FirmwareFileOperations(new FileSystemOperations());
                var installer = new FirmwareInstaller(new FirmwareDownloadManager(new FirmwareService(), files, tokens),
                    new FirmwareUpgradeClientWrapper(new FirmwareUpgradeClient(), site.Converter), files, null, models);
                await installer.InstallFirmwareAsync(new FirmwareUpgradeFromServerInfo(recorder.Device, recorder.FirmwareVersion, recorder.LatestFirmwareVersion, recorder.ProductType));

                Assert.Equal("10.12.1", SimulatedDevices.TryFind("127.0.0.19").Firmware);
                File.Delete(files.GetFirmwarePath(recorder.LatestFirmwareVersion, "S3008 Recorder"));
            }
            finally
            {
                FirmwareService.CatalogFolder = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn");
                Directory.Delete(catalog, true);
                SimulatedDevices.Reset();
            }
        }

        /// <summary>
        /// The network settings dialog's camera "Gate" is the ARM v5 one; its OK gives it a new address, where the network search by
        /// its serial number (the search the container gives for IDiscoveryService) finds it again, and the site stores that address.
        /// </summary>
        [Fact]
        public async Task NetworkSettingsDevice_IsTheArmV5TejlCamera_AndIsStoredAtTheAddressTheDialogGivesIt()
        {
            var site = new Site("127.0.0.16", "ACCC8E000016");
            var sultan = new SultanDeviceService(site.Cameras, site.Attributes, site.ProductTypes);

            Assert.True(await sultan.IsSultanDeviceAsync("ACCC8E000016"));
            Assert.False(await sultan.IsSultanDeviceAsync(RecorderSerial));

            // While the dialog waits for the camera to take its new address, the connection check's rediscovery finds it there;
            // then the dialog searches it by serial number and stores the address it answers on.
            var gate = site.Devices.Create("ACCC8E000016");
            await new AssignIpClientWrapper(new AssignIPClient(), site.Converter).SetStaticIpAsync(gate, "127.0.0.26", "255.0.0.0", "127.0.0.1", None);
            using (var responder = new SimulatedDiscoveryResponder())
            {
                responder.Start();
                var discovery = site.Discovery();
                Assert.True(await new RediscoveryService(discovery, site.Connections, null, null, null, null).TryRediscoverDeviceAsync(gate, None));
                Assert.True(await new UpdateDeviceAddressService(site.CameraList, site.Connections, discovery, new DevicesJobsTests.NothingToSync()).UpdateAsync("ACCC8E000016"));
            }

            Assert.Equal("127.0.0.26", Assert.Single(site.CameraList.Cameras).Address);
            Assert.Equal("127.0.0.26", (await site.Connections.GetAsync("ACCC8E000016")).Address);
            SimulatedDevices.Reset();
        }

        /// <summary>
        /// The class the program's container gives for <typeparamref name="T"/>: CameraCompanionModule's own registrations over the
        /// program's assembly (those of its types that load under Mono), the last registration of a service winning.
        /// </summary>
        private static Type ContainerType<T>()
        {
            var builder = new ContainerBuilder();
            typeof(CameraCompanionModule).GetMethod("RegisterAssemblyTypes", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { builder, new Assembly[] { new LoadableTypes(typeof(CameraCompanionModule).Assembly) } });
            using (var container = builder.Build(ContainerBuildOptions.IgnoreStartableComponents))
            {
                Assert.True(container.ComponentRegistry.TryGetRegistration(new TypedService(typeof(T)), out var registration));
                return registration.Activator.LimitType;
            }
        }

        /// <summary>A logged-in site with one simulated camera and the simulated recorder, joined as the container joins them.</summary>
        private sealed class Site
        {
            private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

            public Site(string cameraAddress = "127.0.0.11", string cameraSerial = CameraSerial)
            {
                SimulatedDevices.Reset();
                SimulatedHttpResponder.EnsureStarted();
                var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
                var admin = In(new CameraAdminUserName());
                stored[admin] = "root";
                Users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
                Session = new SiteSession(passwords, Users, new Common.Mediating.Private.Mediator());
                Session.StartSession(UserAccessLevel.Administrator, "pass", false);
                var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
                Connections.AddOrUpdate(new DeviceConnectionInfo(cameraSerial, cameraAddress, modes));
                var recorderInfo = new DeviceConnectionInfo(RecorderSerial, "127.0.0.19", modes);
                Connections.AddOrUpdate(recorderInfo);
                var changes = new DeviceCollectionChangeMediator();
                var credentials = new NetworkCredentialsService(Users, passwords);
                Cameras = new CameraService(CameraList = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit()))),
                    new CameraListComposer(null, credentials, null), Enumerable.Empty<ICameraSettingHandler>(), Session, changes);
                Cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", cameraAddress, 80, null, cameraSerial, 0) });
                Recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, Session);
                Recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
                Devices = new DeviceFactory(Connections, credentials, null, (s, c) => new Device(s, c));
                Nvrs = new NvrService(Recorders, Devices, Session, Connections);
                Provider = new ConnectionInfoProvider(Connections, new DeviceConnectionInfoConverter(null, null, null));
                Converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => Provider), null, In(new UseHttp()));
                var param = new ParamClientWrapper(new ParamClient(), Converter);
                Apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), param, new InfoClient(), new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), Converter)), Converter);
                ProductTypes = new ProductTypeService(Session, Recorders, new DeviceInfoCache(null, null));
                Attributes = new DeviceAttributesStore(null, new StaticDeviceInfoCacheRetriever(param, new DeviceCapabilitiesParser(new VmdSupportService(In(new CameraCompanion.Settings.MinAcapVmd2()), In(new CameraCompanion.Settings.MinAcapVmd3()), In(new CameraCompanion.Settings.MinAcapVmd4())))), Devices,
                    new NvrAttributeRetriever(Apis), ProductTypes);
                Disks = new DiskClientWrapper(new DiskClient(), param, Converter, null, Attributes, Apis, ProductTypes);
            }

            public CurrentUserService Users { get; }

            public SiteSession Session { get; }

            public DeviceConnectionInfoCache Connections { get; } = new DeviceConnectionInfoCache();

            public CameraListSettingService CameraList { get; }

            public CameraService Cameras { get; }

            public NonCameraDeviceSettingService Recorders { get; }

            public DeviceFactory Devices { get; }

            public NvrService Nvrs { get; }

            public ConnectionInfoProvider Provider { get; }

            public ToVapixDeviceConverter Converter { get; }

            public ApiService Apis { get; }

            public ProductTypeService ProductTypes { get; }

            public DeviceAttributesStore Attributes { get; }

            public DiskClientWrapper Disks { get; }

            public Device Recorder => Nvrs.Devices.Single();

            public NvrStorageService RecorderStorage() => new NvrStorageService(new StorageClient(), Converter, Apis, new ExternalDeviceClientV2());

            /// <summary>The brand lookup over plain HTTP, as the program sends it.</summary>
            public DeviceBrandClient BrandClient()
                => new DeviceBrandClient(new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))), Provider);

            /// <summary>The recorder's model information, its caches refreshed as the device cache refresh does.</summary>
            public async Task<NvrModelInfoService> RecorderModelsAsync()
            {
                var system = new NvrSystemService(Apis, new RecorderInfoWrapper(new InfoClient(), Converter, Apis), new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), Converter), Disks, Converter);
                var locker = new DeviceSerialLocker();
                var brand = new NvrBrandInfoCache(Nvrs, locker, new OngoingTaskCache<string>(), BrandClient());
                var version = new NvrFirmwareVersionCache(system, Nvrs, locker, new OngoingTaskCache<string>());
                var hardwareId = new NvrHardwareIdCache(system, Nvrs, locker, new OngoingTaskCache<string>());
                foreach (var cache in new IDeviceCachePlugin[] { brand, version, hardwareId })
                {
                    cache.Initialize(RecorderSerial);
                    await cache.RefreshAsync(RecorderSerial, None);
                }

                return new NvrModelInfoService(version, Nvrs, hardwareId, brand);
            }

            /// <summary>The network search (Bonjour and SSDP, joined as in the program) of the class the container gives for IDiscoveryService.</summary>
            public IDiscoveryService Discovery()
            {
                Assert.Equal(typeof(DiscoveryService), ContainerType<IDiscoveryService>());
                var (ssdp, bonjour) = SetupWizardInstallationTests.NetworkSearch();
                return new DiscoveryService(new AddressRangeFilter(In(new DiscoveryOptions())), ssdp, bonjour, new SerialNumberFilter(In(new SerialNumberFilterListSetting())));
            }

            private T In<T>(T setting) where T : ISetting
            {
                setting.SetSettingsService(new Store(stored));
                return setting;
            }
        }

        /// <summary>The program's assembly as the module scans it, but with the types that derive from WPF classes left out (they do not load under Mono).</summary>
        private sealed class LoadableTypes : Assembly
        {
            private readonly Assembly assembly;

            public LoadableTypes(Assembly assembly) => this.assembly = assembly;

            public override Type[] GetTypes()
            {
                try
                {
                    return assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    return exception.Types.Where(type => type != null && Loads(type)).ToArray();
                }
            }

            private static bool Loads(Type type)
            {
                try
                {
                    // Mono sets a type up at its first cast check, and throws there when its base class derives from a WPF one.
                    typeof(IDisposable).IsAssignableFrom(type);
                    return true;
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            }
        }

        internal sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values;

            public Store(Dictionary<object, object> values) => this.values = values;

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        /// <summary>No streaming sessions (the streaming server needs its sockets).</summary>
        internal sealed class NoStreaming : CameraCompanion.Media.StreamingSessions.IStreamingSessionService
        {
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }

            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }

            public System.Net.IPEndPoint GetConnectionEndPoint() => null;

            public void RegisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }

            public void UnregisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
        }
    }
}
