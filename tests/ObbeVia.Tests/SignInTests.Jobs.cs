using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using Axis.RemoteAccess;
using Axis.Vapix.Addon;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Common.Net;
using Axis.Vapix.Simulation;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons.Private;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.Devices.Applications.Addons.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.Nvr.Users.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.RemoteAccess.Installation.Addons.Private;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using Common.FileSystem;
using Common.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Account;
using Axis.Web.OAuth;
using Axis.Web.Sites.Rest;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.SignIn.SolmeBex.UserAccount.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CloudStandIn;
using Common.Settings;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Param;
using Axis.Web;
using Axis.Web.Unil;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private;
using CameraCompanion.RemoteAccess.Acap.Private.Net;
using CameraCompanion.RemoteAccess.Certificates.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.SystemServices;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Signing in to the account, the account's internet sites, and the recorder add-ons that need the account.</summary>
    public class SignInJobTests
    {
        private const string Recorder = "ACCC8E000098";
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task Signing_in_through_the_sign_in_page_reads_the_account_the_page_signed_in()
        {
            using (var cloud = new CloudServer(SignInTests.FreePort(), "someone@example.test"))
            {
                cloud.Start();
                var client = new ClientCredentialsService();
                var setting = new SignInTests.TokenSetting();
                var tokens = new TokenCredentialsService(setting, new StringProtector(), client);

                // SignInViewModel does not load under Mono (its interface returns WPF Visibility): these are its steps,
                // with the browser following the sign-in page it is sent to.
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), new AxisOAuthEndpointsService(new SignInTests.Hosts(cloud.BaseAddress)), client));

                // A new start reads the stored token; a token the sign-in did not issue is refused.
                var restarted = new TokenCredentialsService(setting, new StringProtector(), client);
                Assert.Equal("someone@example.test", (await new UserService(new UserClient(), restarted).GetUserAccountInfoAsync(CancellationToken.None)).Email);
                await Assert.ThrowsAsync<UserAccountWebException>(() => new UserClient().GetUserInfoAsync(
                    new TokenCredentials(Guid.NewGuid().ToString("N"), "secret", null), CancellationToken.None));
            }
        }

        [Fact]
        public async Task An_internet_site_is_renamed_in_the_cloud_and_removed_but_keeps_its_name_when_the_cloud_has_it()
        {
            using (var cloud = new CloudServer(SignInTests.FreePort()))
            {
                cloud.Start();
                var client = new ClientCredentialsService();
                var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));
                var internetSites = new InternetSiteService(new SiteClient(new SignInTests.Hosts(cloud.BaseAddress)));
                foreach (var name in new[] { "Shop", "Yard" })
                {
                    await internetSites.AddSiteAsync(new Site(name, Guid.NewGuid(), null, null), Enumerable.Empty<StoredCamera>(), Enumerable.Empty<NonCameraDevice>(),
                        Enumerable.Empty<CertificateInfo>(), tokens.GetCredentials(), CancellationToken.None);
                }

                var list = new SiteListSettingService(In(new SiteList()), In(new CurrentSite()));
                var sites = new SiteService(new DefaultName(), new SiteNameHelper(), list, internetSites, tokens,
                    new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit()))),
                    new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), null, null),
                    new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache()), In(new SecureRemoteAccessDiscontinuedSetting()));
                await new InternetSiteListSyncService(internetSites, sites, list).SynchronizeSiteListAsync(tokens.GetCredentials(), CancellationToken.None);
                sites.CurrentSite = sites.Sites.Single(s => s.Name == "Shop");

                await sites.RenameSiteAsync("Shop 2");
                await sites.RenameSiteAsync("Yard");
                Assert.Equal("Shop 2", sites.CurrentSite.Name);

                // Deleting a site (DeleteSiteService) takes it out of the cloud, then out of the site service.
                var yard = sites.Sites.Single(s => s.Name == "Yard");
                await internetSites.RemoveSiteAsync(yard, tokens.GetCredentials(), CancellationToken.None);
                Assert.True(await sites.RemoveSiteAsync(yard.Id.ToString()));

                Assert.Equal(new[] { "Shop 2" }, sites.Sites.Select(s => s.Name));
                Assert.Equal(new[] { "Shop 2" }, (await internetSites.ListSitesAsync(tokens.GetCredentials(), CancellationToken.None)).Select(s => s.Name));
            }
        }

        [Fact]
        public async Task The_wizard_installs_an_armv7hf_recorder_with_its_add_ons_and_admin_user_sets_up_remote_access_and_adds_its_cameras()
        {
            SimulatedDevices.Reset();
            SimulatedHttpResponder.EnsureStarted();
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder, "127.0.0.18", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))),
                null, In(new UseHttp()));
            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
            tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));
            var addons = new CameraCompanion.Wrappers.Vapix.Addon.Private.AddonClientWrapper(new AddonClient(), converter, new NoDelay());
            var addonService = new AddonService(new RemoteAccessInformationService(cache, In(new RemoteAccessTopLevelDomainNameSetting())),
                new AddonClientWrapper(new AddonClient(), converter, new NoDelay()), new NoDelay());
            var gatewayCertificates = new TrustedGatewayCertificateCache();
            var (writer, reader) = (new MessageWriter(), new MessageReader());
            var parameters = new RemoteAccessParameterService(writer, reader);
            var oneTimeSetup = new AddonOneTimeSetupService(
                new TokenConfigurationService(writer, reader, new PasswordGenerator(), new OAuthCredentialsResolver(new UnilService(), new DeviceSignInService(), tokens, new SignInDelay())),
                new AddressConfigurationService(writer, reader, new SignInTests.Hosts("https://127.0.0.1/")),
                new SslConnectionService(new DeviceCertificateService(), ssl => new SslStreamWrapper(ssl, new TimeSource())), new SaltConfigurationService(writer, reader),
                new PortConfigurationService(parameters), new ProxyConfigurationService(new ProxyProvider(), parameters), new IpAddressRetriever(cache, new DnsAddressResolver()));
            var plugins = new IAddonInstallationPlugin[]
            {
                new GatewayAddonInstallationPlugin(new ProgramResources(), addonService, new BundledVersionParser(),
                    new GatewayCertificateClient(cache, new HttpClientWrapper(), new NoDelay()), gatewayCertificates),
                new RemoteAccessAddonInstallationPlugin(new RemoteAccessAddonInstallationService(
                    new RemoteAccessAddonService(addons, addonService, new BundledVersionParser(), new ProgramResources()),
                    new ConfigureRemoteAccessService(() => new TcpClientWrapper(), new ApplicationCertificateService(), null, oneTimeSetup), new NoDelay(), addons, new BundledVersionParser(), tokens)),
            };
            var noUpgrades = In(new FirmwareUpgradeEnabledSetting());
            noUpgrades.Value = false;
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var recorderUsers = new NvrUserClientWrapper(new Axis.Vapix.Nvr.Users.UserClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            // The container gives the recorder's admin user the one admin name the wizard then logs in with (CameraAdminUserName, registered last).
            var install = new InstallService(new NotRun(), new NvrUserInstallation(recorderUsers, In(new CameraAdminUserName()), passwords),
                new AddonInstallationService(addons, plugins, new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)),
                new WizardDevicesToInstallAndUpgradeService(null, null, null, noUpgrades), new NvrStorageInstallationService(new INvrStorageInstallerPlugin[0], new NotRun()),
                new NotRun(), new NotRun(), In(new CameraAdminUserName()), new WizardCameraComparer(),
                new NvrDiskEncryptionService(apis, new DiskClientWrapper(new DiskClient(), null, converter, null, null, apis, null)));
            var camera = new WizardCamera("Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0, "M3106-L Mk II", false, false, 1, "10.12.114", "127.0.0.11",
                new DeviceCapabilities(), ProductType.Camera, false)
            {
                StorageInformation = new NvrDeviceStorageInfo(new Device(Recorder, new NetworkCredential("root", "pass")), "Recorder", null, 1000, 8),
            };
            var recorderDone = false;

            var results = await install.InstallDevicesAsync(new[] { camera }, "Site-Pass1", (status, installed) => { }, (status, nvr) => recorderDone |= status == InstallationStatus.Done,
                progress => { }, (cameras, nvrs) => { }, CancellationToken.None);

            var recorder = SimulatedDevices.TryFindBySerialNumber(Recorder);
            Assert.Equal(new[] { "axis-remoteaccess 1.18.1 True", "axis-sultangateway 0.3.16 True" },
                recorder.Applications.Select(a => $"{a.Name} {a.Version} {a.Running}").OrderBy(a => a));
            Assert.True(gatewayCertificates.TryGetCertificate(Recorder, out var certificate) && certificate.Thumbprint.Length == 40);
            Assert.Contains("ACCAdmin", await recorderUsers.ListUsersAsync(new Device(Recorder, new NetworkCredential("ACCAdmin", "Site-Pass1")), CancellationToken.None));
            Assert.True(recorderDone);

            // The add-on took each step of its one-time setup (the token step last), and the camera on the recorder's disk was installed.
            Assert.Equal(("8080", "https://127.0.0.1/"), (recorder.RemoteAccessSetup["WebPort"], recorder.RemoteAccessSetup["Address"]));
            Assert.All(new[] { "Salt", "Password", "Token", "Secret" }, step => Assert.NotEmpty(recorder.RemoteAccessSetup[step]));
            Assert.Equal(CameraInstallStatus.Ok, Assert.Single(results).Status);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task The_gateway_certificate_is_fetched_with_the_protocol_and_port_of_the_recorders_connection()
        {
            // The recorder runs the gateway add-on and takes HTTP on port 8081, as its connection info says.
            SimulatedDevices.Reset();
            var recorder = SimulatedDevices.TryFindBySerialNumber(Recorder);
            recorder.Applications.Add(new SimulatedApplication { Name = "axis-sultangateway", Version = "0.3.16", Running = true });
            recorder.HttpPort = 8081;
            SimulatedHttpResponder.EnsureStarted();
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder, "127.0.0.18", new SecurityModeInfo(8081, 443, SecurityModePolicies.Http)));
            try
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    var response = await new GatewayCertificateClient(cache, new HttpClientWrapper(), new NoDelay())
                        .GetThumbprintAsync(new Device(Recorder, new NetworkCredential("root", "pass")), cts.Token);

                    Assert.True(response.TryGetResponse(out string thumbprint) && thumbprint.Length == 40);
                }
            }
            finally
            {
                SimulatedDevices.Reset();
            }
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

        /// <summary>The entry assembly's resources: under the test runner there is no entry assembly, so the program's own (ObbeVia) is read.</summary>
        internal sealed class ProgramResources : IAssemblyResourceLoader
        {
            public Stream GetResourceStreamFromName(string resourceName)
            {
                var program = typeof(InstallService).Assembly;
                return program.GetManifestResourceStream(program.GetManifestResourceNames().First(r => r.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        private sealed class NoDelay : IDelayService
        {
            public Task WaitAsync(TimeSpan time) => Task.CompletedTask;

            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.CompletedTask;
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        // The recorder's own chains (configuration, storage quota, firmware) and the camera's install: not run by this test.
        private sealed class NotRun : IInstallSequence, INvrConfigurationService, INvrQuotaService, IWizardFirmwareInstallationService
        {
            public Task<IEnumerable<CameraCompanion.SetupWizard.InstallCameras.CameraInstallResult>> SetupSequenceAsync(IEnumerable<InstallCamera> camerasSameSerial, string password,
                Action<InstallationStatus, InstallCamera> reportStatus)
                => Task.FromResult(camerasSameSerial.Select(c => new CameraCompanion.SetupWizard.InstallCameras.CameraInstallResult(c, CameraInstallStatus.Ok)));
            public Task InstallAsync(IReadOnlyList<Device> nvrDevices, CancellationToken ct) => Task.CompletedTask;
            public Task InstallAsync(Device device, CancellationToken ct) => Task.CompletedTask;
            public Task<bool> UpdateQuotaAsync(Device nvr, CancellationToken ct) => Task.FromResult(true);
            public Task FirmwareUpgradeCamerasAsync(InstallationCameras installationCameras, Action<InstallationStatus, InstallCamera> cameraInstallationStatus, CancellationToken skipDownloadToken)
                => Task.CompletedTask;
            public Task FirmwareUpgradeNvrsAsync(IReadOnlyList<CameraCompanion.Devices.Firmware.Nvr.WizardFirmwareUpgradeNvr> nvrs, Action<InstallationStatus, Device> nvrInstallationStatus,
                IReadOnlyList<WizardCamera> wizardCameras, CancellationToken skipDownloadToken) => Task.CompletedTask;
        }

        private sealed class DefaultName : ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }
    }
}
