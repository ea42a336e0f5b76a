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
using CameraCompanion.SecurityMode.Private;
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
        }

        [Fact]
        public async Task Install_TwoCamerasOneOutOfReach_InstallsTheOtherAndGivesAResultPerCamera()
        {
            SimulatedDevices.Reset();
            var door = SimulatedDevices.TryFindBySerialNumber("ACCC8E000011");
            foreach (var name in new[] { "Network.Resolver.ObtainFromDHCP", "Network.Resolver.NameServer1", "Network.Resolver.NameServer2", "Network.DNSServer1", "Network.DNSServer2" })
            {
                door.SetParameter(name, name.EndsWith("DHCP") ? "yes" : "");
            }

            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000050", "127.0.0.50", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, In(new UseHttp()));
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
            Assert.Contains(door.Users, u => u.Name == "ACCAdmin" && u.Password == "site-pw");
            Assert.Equal("yes", door.GetParameter(VapixParameters.SkipSetupWizard));
            SimulatedDevices.Reset();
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
