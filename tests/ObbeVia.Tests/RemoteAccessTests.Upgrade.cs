using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.RemoteAccess;
using Axis.RemoteAccess.Backup;
using Axis.Vapix.Addon;
using Axis.Vapix.Common.Net;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay.Private;
using CameraCompanion.Devices;
using BundledVersionParser = CameraCompanion.Devices.Addons.Private.BundledVersionParser;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Configuration.Private;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Addons.Private;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Installation.Upgrade.Private;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.NorraRia.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.OpenId.Private;
using CameraCompanion.SignIn.OpenId.Web;
using CameraCompanion.Sites.Private.NorraRia;
using CameraCompanion.Wrappers.Connect.Folders.Private;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Wrappers.Vapix.Addon.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Remote access on the site's recorder: switching it off, and the upgrade of its add-on.</summary>
    public class RemoteAccessUpgradeTests
    {
        private const string CameraSerial = "ACCC8E000011";
        private const string RecorderSerial = "ACCC8E000099";
        private readonly DeviceConnectionInfoCache connections = new DeviceConnectionInfoCache();
        private readonly Common.Mediating.IMediator mediator = new Common.Mediating.Private.Mediator();
        private readonly NvrService nvrs;
        private readonly AddonClientWrapper addons;
        private readonly RemoteAccessInformationService information;
        private readonly RemoteAccessUpgradeService upgrade;

        public RemoteAccessUpgradeTests()
        {
            SimulatedDevices.Reset();
            var store = new Store();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, mediator);
            session.StartSession(UserAccessLevel.Administrator, "pass", false);

            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
            var recorderInfo = new DeviceConnectionInfo(RecorderSerial, "127.0.0.19", modes);
            connections.AddOrUpdate(recorderInfo);
            connections.AddOrUpdate(new DeviceConnectionInfo(CameraSerial, "127.0.0.11", modes, null, new TunnelInfo(RecorderSerial, 80, 443, null)));
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), new DeviceCollectionChangeMediator(), session);
            recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
            nvrs = new NvrService(recorders, new DeviceFactory(connections, new NetworkCredentialsService(users, passwords), null, (s, c) => new Device(s, c)), session, connections);

            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttp()));
            addons = new AddonClientWrapper(new AddonClient(), converter, new DelayService());
            information = new RemoteAccessInformationService(connections, In(new RemoteAccessTopLevelDomainNameSetting()));
            var backup = new BackupService(() => new TcpClientWrapper(), null, new ApplicationCertificateService(), information,
                new RemoteAccessBackupService(), new IpAddressRetriever(connections, new DnsAddressResolver()));
            var addonService = new RemoteAccessAddonService(addons, null, new BundledVersionParser(), null);
            upgrade = new RemoteAccessUpgradeService(null, new AddonUpgradeService(information, backup, addonService), new ApplicationCertificateService(), nvrs);
        }

        private Device Recorder => nvrs.Devices.Single();

        private SimulatedApplication InstallAddon(string version)
        {
            var addon = new SimulatedApplication { Name = "axis-remoteaccess", Version = version, Running = true };
            SimulatedDevices.TryFindBySerialNumber(RecorderSerial).Applications.Add(addon);
            return addon;
        }

        [Fact]
        public async Task Switching_remote_access_off_for_a_camera_stops_the_add_on_on_its_recorder()
        {
            var addon = InstallAddon("1.18.1");
            var published = new List<RemoteAccessUpdateStatusData>();
            using (mediator.DataObservable<RemoteAccessUpdateStatusData>().Subscribe(published.Add))
            {
                var service = new RemoteAccessAddonConfigurationService(null, mediator, new RemoteAccessAddonService(addons, null, new BundledVersionParser(), null),
                    null, new RemoteAccessAddonStatusService(addons), nvrs, connections, upgrade, null, new DelayService(), null);
                var camera = new Camera(CameraId.NewId(), "Door", CameraSerial, new NetworkCredential("root", "pass"), 0);

                await service.DisableRemoteAccessAsync(camera, CancellationToken.None);
            }

            Assert.False(addon.Running);
            Assert.Equal("Disabling,Stopped", string.Join(",", published.Select(p => p.Status)));
            Assert.Equal(Recorder, published.Last().NvrTunnel);
        }

        [Fact]
        public async Task The_upgrade_of_a_recorder_whose_add_on_is_the_bundled_version_is_finished()
        {
            InstallAddon("1.18.1");

            Assert.Equal(RemoteAccessUpgradeResult.FinishedNeedsCameraReboot,
                await upgrade.UpgradeRemoteAccessApplicationAsync(new[] { Recorder }, CancellationToken.None));
        }

        [Fact]
        public async Task An_older_add_on_is_not_replaced_when_the_recorder_makes_no_backup()
        {
            var addon = InstallAddon("1.17.0");

            Assert.Equal(RemoteAccessUpgradeResult.FailedOrUnattended,
                await upgrade.UpgradeRemoteAccessApplicationAsync(new[] { Recorder }, CancellationToken.None));
            Assert.Equal("1.17.0", addon.Version);
        }

        [Fact]
        public async Task A_camera_is_upnp_connected_only_at_an_address_outside_the_local_networks()
        {
            var upnp = new UpnpService(connections, information);
            Camera At(string serial) => new Camera(CameraId.NewId(), serial, serial, null, 0);
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "203.0.113.7", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));

            Assert.False(await upnp.IsCameraUpnpConnectedAsync(At(CameraSerial), CancellationToken.None));
            Assert.True(await upnp.IsCameraUpnpConnectedAsync(At("ACCC8E000012"), CancellationToken.None));
        }

        [Fact]
        public async Task Signing_in_to_the_cloud_loads_its_folders_as_sites()
        {
            using (var server = new CloudStandIn.CloudServer(FreePort()))
            {
                server.Start();
                var session = new OpenIdSessionService();
                session.StoreSessionId(new RedirectData(server.BaseAddress + "/oidc/callback", new NameValueCollection { { "Set-Cookie", "session-id=s1" } }));
                var json = new NorraRia.Common.Private.JsonSerializer();
                var client = new NorraRia.Internal.Private.NorraRiaClient(new NorraRia.Internal.Private.AppendHeadersHttpClient(new NorraRiaHeaderProvider(session)), json);
                var folders = new FoldersClientWrapper(new NorraRia.Folders.Private.FoldersClient(client,
                    new NorraRia.Folders.Private.FolderRequestBuilder(new NorraRia.Internal.Private.UriHelper(new EnvironmentProvider(new Environment(server.BaseAddress + "/"))), json)));
                await folders.CreateFolderAsync("Shop", CancellationToken.None);
                var list = new ConnectSiteListSettingService();
                var defaultName = new DefaultSiteName();
                var signIn = new NorraRiaSignInService(null, session, folders, new ConnectSiteService(defaultName, null, list, folders, null, null), list);

                Assert.True(await signIn.SignInIfNeededAsync(new Owner()));
                Assert.Equal("Shop", list.Sites.Single().Name);
            }
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private sealed class Owner : Axis.UI.Mvvm.IViewModelBase
        {
            public Axis.UI.Mvvm.IView View { get; set; }
        }

        private sealed class Environment : INorraRiaEnvironmentSetting
        {
            public Environment(string value) => Value = value;
            public string DefaultValue => "prod";
            public string Value { get; }
            public void WriteSetting() { }
            public void SetSettingsService(ISettingsService settingsService) { }
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
