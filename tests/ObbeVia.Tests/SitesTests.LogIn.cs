using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Applications;
using Axis.Vapix.Disks;
using Axis.Vapix.Param;
using Axis.Vapix.Users;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Common.Delay.Private;
using CameraCompanion.Devices.Applications.Private;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.TimeSettings.Private.Installation;
using CameraCompanion.Recordings.RecordedVideoProvider.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private;
using CameraCompanion.SetupWizard.InstallCameras.Private.HdmiCaptureMode;
using CameraCompanion.SetupWizard.InstallCameras.Private.UserAccount;
using CameraCompanion.Sites.Access;
using CameraCompanion.Wrappers.Vapix.Application.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.LogIn;
using CameraCompanion.LogIn.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.LogIn.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Mediating.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class SitesLogInTests
    {
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task SiteLogIn_WrongThenRightPassword_StartsTheSessionAndCachesTheReachedCamera()
        {
            SimulatedDevices.Reset();
            SimulatedDevices.TryFindBySerialNumber("ACCC8E000011").Users.Add(new SimulatedUser { Name = "ACCAdmin", Password = "site-pw" });
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            sites.AddNewCurrentSite("Shop");
            var cameras = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            cameras.AddRange(new[]
            {
                new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, "ACCC8E000011", 0),
                new StoredCamera(CameraId.NewId(), "Gone", "127.0.0.50", 80, null, "ACCC8E000050", 0),
            });
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService());
            var helper = new ExternalDeviceConfigurationHelper();
            var factory = new DeviceConnectionFactory(new SecurityModeService(null, cameras, recorders), helper, recorders);
            var connections = new DeviceLoginConnectionService(cameras, sites, tokens, null, null, helper, factory, recorders, In(new UseHttp()));
            var infoConverter = new DeviceConnectionInfoConverter(null, null, null);
            var converter = new ToVapixDeviceConverter(null, null, In(new UseHttp()));
            var verifier = new UserCredentialsVerifier(new CredentialsVerifier(new ParamClientWrapper(new ParamClient(), converter), converter),
                In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var cache = new DeviceConnectionInfoCache();
            var timeout = In(new DiscoveryTimeout());
            stored[timeout] = 2;
            var attempts = new LogInAttemptService(new Mediator(), connections, new NothingOnTheNetwork(), new DiscoveryLogInFinder(infoConverter),
                new DeviceLogInService(verifier, infoConverter), new LoginTaskHandler(), timeout, cache, new DelayService(),
                new LogOutCompletionService(changes), new CurrentSiteProvider(sites));
            var certificates = new CertificateCachesInitializer(new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache()),
                new TrustedDeviceCertificateCache(), new TrustedGatewayCertificateCache(), helper);
            var logIn = new LogInService(attempts, sites, new InternetSiteSyncService(sites, tokens, null, null, null, null), cameras, session, certificates, passwords);

            Assert.Equal(LogInResult.InvalidCredentials, await logIn.LogInAsync("wrong", false, CancellationToken.None));
            Assert.False(session.IsLoggedIn);
            Assert.Equal(LogInResult.Ok, await logIn.LogInAsync("site-pw", false, CancellationToken.None));

            Assert.True(session.IsLoggedIn);
            Assert.Equal(UserAccessLevel.Administrator, users.CurrentUserAccessLevel);
            Assert.Equal("site-pw", passwords.Password);
            Assert.Equal("127.0.0.11", (await cache.GetAsync("ACCC8E000011")).Address);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Install_TwoCamerasOneOutOfReach_InstallsTheOtherAndGivesAResultPerCamera()
        {
            SimulatedDevices.Reset();
            var converter = Converter();
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var admin = In(new CameraAdminUserName());
            var accounts = new DeviceUserAccountService(new UsersClientWrapper(new UsersClient(), converter), new CredentialsVerifier(param, converter), admin, converter);
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            var steps = new InstallSequence(new UserInstallation(accounts), new DiskInstallation(new DiskClientWrapper(new DiskClient(), null, converter, null, null, null, null)),
                new HdmiCaptureModeInstallation(param, null, null, converter, null, null, null, In(new ConfigureHdmiSetting())), new DnsInstallation(param), new NotRun(),
                new StatusInstallation(null, null, null, null, null), new NotRun(), new CaptureFrequencyInstallation(new CaptureFrequencyService(param, new PowerLineFrequency()), new LocationService()),
                new AudioInstallation(param), new InitialWebGuiParametersInstallation(param), new SkipAcaWizardInstallation(param, converter),
                new AcapInstallationService(Enumerable.Empty<IAcapInstallationPlugin>(), new AcapService(null, new ApplicationClientWrapper(new ApplicationClient(), converter))),
                new ExistingShareInstallation(null, null, null, null, null, null), new TiltOrientationInstallation(param, new DelayService()), admin,
                new RecordedVideoProviderService(sites, null, new DeviceCollectionChangeMediator(), null));
            var noUpgrades = In(new FirmwareUpgradeEnabledSetting());
            stored[noUpgrades] = false;
            var install = new InstallService(steps, null, null, new WizardDevicesToInstallAndUpgradeService(null, null, null, noUpgrades),
                null, new NotRun(), null, admin, new WizardCameraComparer(), null);
            WizardCamera Camera(string name, string serial, string address) => new WizardCamera(name, serial, new System.Net.NetworkCredential("root", "pass"), 0, "P3245-LVE",
                false, false, 1, "10.12.0", address, new DeviceCapabilities(), ProductType.Camera, false);
            var done = new List<string>();

            var results = (await install.InstallDevicesAsync(new[] { Camera("Door", "ACCC8E000011", "127.0.0.11"), Camera("Gone", "ACCC8E000050", "127.0.0.50") }, "site-pw",
                (status, camera) => { if (status == InstallationStatus.Done) done.Add(camera.SerialNumber); }, (status, nvr) => { }, progress => { }, (cameras, nvrs) => { },
                CancellationToken.None)).ToList();

            Assert.Equal(new[] { "ACCC8E000011 Ok", "ACCC8E000050 UserInstallationError" }, results.Select(r => $"{r.Camera.SerialNumber} {r.Status}").OrderBy(r => r));
            Assert.Equal(new[] { "ACCC8E000011", "ACCC8E000050" }, done.OrderBy(d => d));
            var door = SimulatedDevices.TryFindBySerialNumber("ACCC8E000011");
            Assert.Contains(door.Users, u => u.Name == "ACCAdmin" && u.Password == "site-pw");
            Assert.Equal("yes", door.GetParameter(VapixParameters.SkipSetupWizard));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task AddCameraByAddress_WrongPasswordIsRefused_RightOneDescribesTheCamera()
        {
            // The add-cameras page's address item (AddCameraItemViewModel.CreateCameraItemsAsync: WPF, not under Mono) runs these three.
            SimulatedDevices.Reset();
            SimulatedDevices.TryFindBySerialNumber("ACCC8E000012").FindUser("root").Password = "yard-pw";
            var converter = new ToVapixDeviceConverter(null, null, In(new UseHttp()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var securityModes = new SecurityModeService(new SecurityModeDeviceClient(param, new VapixDeviceForSecurityModeFactory()), null, null);
            var verifier = new CredentialsVerifier(param, converter);
            var proposer = new CameraCompanion.Cameras.AddCameras.CredentialsProposer(In(new CameraAdminUserName()));
            var parameters = new CameraCompanion.Cameras.AddCameras.Private.ParameterService(param, new CameraCompanion.Devices.Parameters.Private.VapixParametersParser(In(new ConfigureHdmiSetting())),
                new CameraCompanion.Devices.Cache.Private.DeviceCapabilitiesParser(new CameraCompanion.Recordings.MotionDetection.Private.VmdSupportService(In(new MinAcapVmd2()), In(new MinAcapVmd3()), In(new MinAcapVmd4()))),
                new CameraCompanion.Devices.Ipv6.Private.CameraAddressParser(), converter);

            var mode = await securityModes.GetSecurityModeInfoAsync("127.0.0.12", 80, 443, CancellationToken.None);
            await Assert.ThrowsAsync<Axis.Vapix.InvalidCredentialsException>(() =>
                verifier.GetCorrectAdminCredentialsAsync("127.0.0.12", mode, proposer.CreateSuggestedCredentials("wrong", true), CancellationToken.None));
            var credentials = await verifier.GetCorrectAdminCredentialsAsync("127.0.0.12", mode, proposer.CreateSuggestedCredentials("yard-pw", true), CancellationToken.None);
            var info = await parameters.GetCameraInfoAsync("127.0.0.12", mode, credentials, CancellationToken.None);

            Assert.Equal(("root", "yard-pw"), (credentials.UserName, credentials.Password));
            Assert.Equal("ACCC8E000012 P3245-LVE 11.0.89 1", $"{info.SerialNumber} {info.ModelName} {info.FirmwareVersion} {info.VideoSourceCount}");
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task TiltStep_AsksOnlyForAFisheyeWhoseOrientationIsUnset_OnceForAllItsViews()
        {
            SimulatedDevices.Reset();
            foreach (var (address, dewarp) in new[] { ("127.0.0.13", "yes"), ("127.0.0.12", "") })
            {
                SimulatedDevices.TryFind(address).SetParameter("System.CameraOrientationSet", "no");
                SimulatedDevices.TryFind(address).SetParameter("Properties.Image.Dewarp", dewarp);
            }

            var tilt = new CameraCompanion.SetupWizard.TiltOrientationSelection.Private.TiltOrientationService(new ParamClientWrapper(new ParamClient(), Converter()));
            WizardCamera Camera(string name, string serial, string address, uint view) => new WizardCamera(name, serial, new System.Net.NetworkCredential("root", serial.EndsWith("13") ? "secret" : "pass"), view,
                "Q3819-PVE", false, true, 1, "11.0.89", address, new DeviceCapabilities(), ProductType.Camera, false);

            var unset = (await tilt.GetUnsetDevicesAsync(new[] { Camera("Hall", "ACCC8E000013", "127.0.0.13", 0), Camera("Hall 2", "ACCC8E000013", "127.0.0.13", 1),
                Camera("Yard", "ACCC8E000012", "127.0.0.12", 0), Camera("Gone", "ACCC8E000050", "127.0.0.50", 0) }, CancellationToken.None)).ToList();

            Assert.Equal("ACCC8E000013: Hall, Hall 2", string.Join(";", unset.Select(d => $"{d.SerialNumber}: {string.Join(", ", d.CameraNames)}")));
            SimulatedDevices.Reset();
        }

        // The program's conversion from a device to its known address (the simulated cameras, and 127.0.0.50 where nothing answers).
        private ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            foreach (var (serial, address) in new[] { ("ACCC8E000011", "127.0.0.11"), ("ACCC8E000012", "127.0.0.12"), ("ACCC8E000013", "127.0.0.13"), ("ACCC8E000050", "127.0.0.50") })
            {
                cache.AddOrUpdate(new DeviceConnectionInfo(serial, address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            }

            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, In(new UseHttp()));
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store(stored));
            return setting;
        }

        private sealed class Store : ISettingsService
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

        private sealed class DefaultName : ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }

        // The LAN: discovery (SSDP/Bonjour multicast) finds no device here and ends when cancelled.
        private sealed class NothingOnTheNetwork : IDiscoveryService
        {
            public Task GetDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct) => Task.Delay(Timeout.Infinite, ct).ContinueWith(_ => { });
            public Task<DiscoveredDevice> TryFindDeviceAsync(string serialNumber, CancellationToken ct, TimeSpan? timeout = null) => throw new NotSupportedException();
            public Task<DiscoveredDevice> TryFindDeviceAsync(string address, TimeSpan? timeout = null) => throw new NotSupportedException();
            public Task GetCameraDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct) => throw new NotSupportedException();
            public Task GetNasDevicesAsync(Action<DiscoveredDevice> progress, CancellationToken ct) => throw new NotSupportedException();
            public Task GetNvrDevicesAsync(Action<DiscoveredDevice> progress, DiscoveryTypes discoveryTypes, CancellationToken ct) => throw new NotSupportedException();
        }

        // Steps with their own large chains (camera time, stream profiles and recording rules, firmware downloads): not run by this test.
        private sealed class NotRun : ICameraTimeInstallation, IStreamProfileActionRuleInstallation, IWizardFirmwareInstallationService
        {
            public Task InstallTimeAsync(CameraCompanion.Devices.Device device, ProductType productType, IStorageInformation storageInformation, CancellationToken ct) => Task.CompletedTask;
            public Task InstallAsync(IEnumerable<InstallCamera> camerasSameSerial, CancellationToken ct) => Task.CompletedTask;
            public Task InstallAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string diskId, CancellationToken ct) => throw new NotSupportedException();
            public Task SetupStreamStorageOnRecorderAsync(InstallCamera installCamera, StreamStorageInfo streamStorageInfo, CancellationToken ct) => throw new NotSupportedException();
            public Task FirmwareUpgradeCamerasAsync(InstallationCameras installationCameras, Action<InstallationStatus, InstallCamera> cameraInstallationStatus, CancellationToken skipDownloadToken) => Task.CompletedTask;
            public Task FirmwareUpgradeNvrsAsync(IReadOnlyList<CameraCompanion.Devices.Firmware.Nvr.WizardFirmwareUpgradeNvr> nvrs, Action<InstallationStatus, CameraCompanion.Devices.Device> nvrInstallationStatus, IReadOnlyList<WizardCamera> wizardCameras, CancellationToken skipDownloadToken) => throw new NotSupportedException();
        }
    }
}

namespace ObbeVia.Tests
{
    using System.Net;
    using Axis.Vapix.Addon;
    using Axis.Vapix.ApiDiscovery;
    using Axis.Vapix.BasicDeviceInformation;
    using Axis.Vapix.DateAndTime;
    using Axis.Vapix.Maintenance;
    using Axis.Vapix.Nvr.ExternalDevice;
    using Axis.Vapix.Nvr.Info;
    using Axis.Vapix.Nvr.Ipv4;
    using Axis.Vapix.Nvr.Ipv6;
    using Axis.Vapix.Nvr.Poe;
    using Axis.Vapix.Nvr.Storage;
    using Axis.Vapix.Recordings;
    using CameraCompanion.Cameras.CameraSnapshot.Private;
    using CameraCompanion.Common.Service.Cache.Private;
    using CameraCompanion.Configuration.Caching;
    using CameraCompanion.Configuration.Caching.Nvr.Private;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Ipv6.Private;
    using CameraCompanion.Devices.Nvr.Authentication.Private;
    using CameraCompanion.Devices.Discovery.Private;
    using CameraCompanion.Devices.Storage.Nvr.Private;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Wrappers.Vapix.Addon.Private;
    using ImageClient = Axis.Vapix.Image.ImageClient;
    using CameraCompanion.Devices.Api.Private;
    using CameraCompanion.Devices.Https.Private;
    using CameraCompanion.Devices.NetworkSettings.Private;
    using CameraCompanion.Devices.Nvr.Private;
    using CameraCompanion.Devices.Private;
    using CameraCompanion.Devices.Storage.Disks.Private;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
    using CameraCompanion.Devices.TimeSettings.Private;
    using CameraCompanion.Media.Audio.Configuration.Private;
    using CameraCompanion.Media.StreamProfiles.Resolutions.Private;
    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Sites.ConfigurationSheet;
    using CameraCompanion.Sites.ConfigurationSheet.Private;
    using CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet;
    using CameraCompanion.Sites.ConfigurationSheet.Private.Composer;
    using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;
    using CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet;
    using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
    using CameraCompanion.Wrappers.Vapix.Image.Private;
    using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
    using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
    using CameraCompanion.Wrappers.Vapix.Nvr.Info.Private;
    using CameraCompanion.Wrappers.Vapix.Nvr.Ipv4.Private;
    using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6.Private;
    using CameraCompanion.Wrappers.Vapix.Nvr.Poe.Private;

    /// <summary>The configuration sheet data of a site with one simulated camera and the simulated recorder.</summary>
    public partial class SitesConfigurationSheetTests
    {
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task ConfigurationSheet_ReadsTheSiteCameraAndRecorderFromTheDevices()
        {
            SimulatedDevices.Reset();
            var (sheets, _, _) = SiteSheets();
            var data = await sheets.GetConfigurationDataAsync(CancellationToken.None);

            var camera = Assert.Single(data.CameraConfigurations);
            Assert.Equal((ConfigurationStatus.Ok, "ACCC8E000011"), (camera.Status, camera.Camera.SerialNumber));
            Assert.False(string.IsNullOrEmpty(camera.GeneralData.ModelName));
            Assert.NotNull(camera.SnapshotStream);
            var recorder = Assert.Single(data.NvrConfigurations);
            Assert.Equal("127.0.0.19", recorder.Address);
            Assert.NotNull(recorder.DataRetrievalTimestamp);
            Assert.NotEmpty(recorder.PortStatusList);
            SimulatedDevices.Reset();
        }

        /// <summary>The program's configuration sheet of the current site "Shop": the camera "Door" (127.0.0.11) and the recorder (127.0.0.19).</summary>
        private (ConfigurationSheetService, ConnectSiteService, CameraService) SiteSheets()
        {
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            stored[admin] = "root";
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var recorderInfo = new DeviceConnectionInfo("ACCC8E000099", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http));
            connections.AddOrUpdate(recorderInfo);
            var changes = new DeviceCollectionChangeMediator();
            var credentials = new NetworkCredentialsService(users, passwords);
            var cameras = new CameraService(new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit()))),
                new CameraListComposer(null, credentials, null), Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, "ACCC8E000011", 0) });
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
            var devices = new DeviceFactory(connections, credentials, null, (s, c) => new Device(s, c));
            var nvrs = new NvrService(recorders, devices, session, connections);
            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttp()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), param, new InfoClient(), new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            var dates = new DateTimeService(converter, new DateClient(), new Axis.Vapix.Nvr.DateAndTime.DateTimeClient(), new TimeClient(), apis, users);
            var connectivity = new ConnectivityService(new HttpConnectivityClientWrapper(converter, new HttpConnectivityClient()), users,
                new NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), converter, null), converter), connections, provider, param, null);
            var disks = new DiskClientWrapper(new DiskClient(), null, converter, null, null, null, null);
            var ipv6 = new NvrIpv6ClientWrapper(new Ipv6Client(), converter, new NvrIpv6AddressCache());
            var cameraSheets = new CameraConfigurationSheetSequence(param, new NoRecording(), new CameraSnapshotService(new ImageClientWrapper(new ImageClient(), converter), converter, new ResolutionsService(param, converter), null, null),
                new AudioConfigurationService(cameras, param), users, new IpAddressDeviceClient(param, new CameraAddressParser(), converter), dates, connections, connectivity,
                new NoRecording(), new NoRecording(), recorders, ipv6, devices, new DiskCapabilitiesCache(disks, null, users, cameras),
                new HttpsStatusService(new FirmwareVersionCache(new FirmwareVersionParser(), null), connections, new ProductTypeService(session, recorders, new CameraCompanion.Devices.Cache.Private.DeviceInfoCache(null, null))), apis);
            var recorderSheets = new NvrConfigurationSheetSequence(dates, new AddonClientWrapper(new AddonClient(), converter, new DelayService()), new NvrPoeClientWrapper(new PoeClient(), converter),
                new NoRecording(), new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2()), connectivity, connections,
                new NvrBrandInfoCache(nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>(), null), new NvrFirmwareVersionCache(null, nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>()),
                new NvrNetworkSettingsService(ipv6, new NvrIpv4ClientWrapper(new Ipv4Client(), converter), new NetworkSettingsClientWrapper(new Axis.Vapix.NetworkSettings.NetworkSettingsClient(), converter), apis),
                new ApplicationClientWrapper(new ApplicationClient(), converter), new DiskHealthService(disks),
                new NvrCapabilitiesCache(nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>(), null), new NvrDirectlyConnectedDevicesCache(nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>(), null));
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            sites.AddNewCurrentSite("Shop");
            var sheets = new ConfigurationSheetService(cameras, cameraSheets, recorderSheets, new SheetComposerService(new PdfCreatorService(), new ImageFileService()), nvrs,
                new ConfigurationSheetBuilder(sites, new VersionInfo(), new CameraConfigurationSheetBuilder(connections), new NvrConfigurationSheetBuilder(connections)));
            return (sheets, sites, cameras);
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store(stored));
            return setting;
        }

        private sealed class Store : ISettingsService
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

        private sealed class DefaultName : ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }

        // The recording side (action rules, stream profiles, storage selection and the cache refresh plugins) has its own
        // chains and tests: here the camera records nowhere and the caches keep what a fresh start holds.
        private sealed class NoRecording : IRecordConfigurationService, CameraCompanion.Devices.Storage.ISelectedStorageService, ICacheRefreshService
        {
            public Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(Camera camera, CancellationToken ct) => Task.FromResult(Enumerable.Empty<CameraRecordConfiguration>());
            public Task SetCameraRecordConfigurationAsync(Camera camera, CameraRecordConfiguration cameraRecordConfiguration, DeviceCapabilities deviceCapabilities, bool isStorageUpdated) => throw new NotSupportedException();
            public Task SetCameraRecordConfigurationStorageAsync(Camera camera, IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations, DeviceCapabilities deviceCapabilities) => throw new NotSupportedException();
            public Task SetCameraRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations, Camera camera, DeviceCapabilities deviceCapabilities, CameraCompanion.Media.StreamProfiles.UpdateStreamProfileParameters streamProfileParameters) => throw new NotSupportedException();
            public Task<Dictionary<IStorage, IEnumerable<Camera>>> GetSelectedStoragesAsync(string serialNumber) => Task.FromResult(new Dictionary<IStorage, IEnumerable<Camera>>());
            public Task<IStorage> GetSelectedStorageAsync(CameraId cameraId) => Task.FromResult<IStorage>(null);
            public Task<Axis.Vapix.Disks.Disk> TryGetSelectedDiskAsync(Camera camera) => throw new NotSupportedException();
            public Task RefreshCachesAsync(string serialNumber, bool includeManualCaches = false) => Task.CompletedTask;
            public Task RefreshCachesAsync(Camera camera, bool includeManualCaches = false) => Task.CompletedTask;
        }
    }
}
