using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.Finish.Private;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class SitesWizardTests
    {
        [Fact]
        public async Task Wizard_FirmwareList_OffersOnlyModelsWithANewerRelease()
        {
            var catalog = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn-" + Guid.NewGuid().ToString("N"));
            FirmwareService.CatalogFolder = catalog;
            Directory.CreateDirectory(Path.Combine(catalog, "P3245-LVE"));
            Directory.CreateDirectory(Path.Combine(catalog, "M3106-L"));
            File.WriteAllText(Path.Combine(catalog, "P3245-LVE", "11.2.5.bin"), "new");
            File.WriteAllText(Path.Combine(catalog, "M3106-L", "9.80.1.bin"), "old");
            try
            {
                var client = new ClientCredentialsService();
                var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));

                var products = await new FirmwareListService(tokens, new FirmwareService())
                    .GetUpdateableProductsAsync(new[] { Camera("P3245-LVE", "10.12.0"), Camera("M3106-L", "10.0.0") }, CancellationToken.None);

                Assert.Equal("P3245-LVE", products.Single().Name);
            }
            finally
            {
                FirmwareService.CatalogFolder = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn");
                Directory.Delete(catalog, true);
            }
        }

        [Fact]
        public async Task Wizard_FirmwareList_NotSignedIn_OffersNothing()
        {
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService());

            Assert.Empty(await new FirmwareListService(tokens, new FirmwareService())
                .GetUpdateableProductsAsync(new[] { Camera("P3245-LVE", "10.12.0") }, CancellationToken.None));
        }

        [Fact]
        public async Task SiteAccounts_OperatorAddedWithPassword_IsReportedWithPasswordAndPtzAndRemoved()
        {
            SimulatedDevices.Reset();
            var cache = new DeviceConnectionInfoCache();
            var converter = Converter(cache);
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var accounts = new AccountService(new UsersClientWrapper(new UsersClient(), converter), Stored(new CameraOperatorUserName()), Stored(new CameraViewerUserName()),
                                              new ParamClientWrapper(new ParamClient(), converter), provider);
            var device = new Device("ACCC8E000012", new NetworkCredential("root", "pass"));

            Assert.True(await accounts.AddOrUpdateOperatorAccountAsync(device, "operator-pw", true));
            var states = await accounts.GetAccountStatesAsync(device);

            Assert.False(states.HasError);
            Assert.True(states.Operator.Exists && states.Operator.HasPassword && states.Operator.CanUsePtz);
            Assert.False(states.Viewer.Exists);
            Assert.Equal(RemoveAccountResult.Succeeded, await accounts.RemoveOperatorAccounts(new[] { device })[device]);
            Assert.Equal(RemoveAccountResult.NoSuchUser, await accounts.RemoveOperatorAccounts(new[] { device })[device]);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Install_Dns_StaticCameraKeepsTheServersInUse_AndDhcpCameraIsLeftAlone()
        {
            SimulatedDevices.Reset();
            var simulated = SimulatedDevices.TryFind("127.0.0.12");
            simulated.SetParameter("Network.Resolver.ObtainFromDHCP", "no");
            simulated.SetParameter("Network.Resolver.NameServer1", "127.0.0.53");
            simulated.SetParameter("Network.DNSServer1", "");
            simulated.SetParameter("Network.DNSServer2", "");
            var dns = new DnsInstallation(new ParamClientWrapper(new ParamClient(), Converter()));
            var camera = new CameraCompanion.SetupWizard.InstallCameras.InstallCamera(
                new WizardCamera("Entrance", "ACCC8E000012", new NetworkCredential("root", "pass"), 0, "P3245-LVE", false, false, 1, "10.12.0",
                                 "127.0.0.12", new DeviceCapabilities(), ProductType.Camera, false), null);

            await dns.InstallDnsAsync(camera);
            Assert.Equal("127.0.0.53", simulated.GetParameter("Network.DNSServer1"));

            simulated.SetParameter("Network.Resolver.ObtainFromDHCP", "yes");
            simulated.SetParameter("Network.DNSServer1", "");
            await dns.InstallDnsAsync(camera);
            Assert.Equal("", simulated.GetParameter("Network.DNSServer1"));
            SimulatedDevices.Reset();
        }

        private static ToVapixDeviceConverter Converter(DeviceConnectionInfoCache cache = null)
        {
            cache = cache ?? new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
        }

        private static T Stored<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private sealed class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }

        private static WizardCamera Camera(string model, string firmware)
            => new WizardCamera(model, "ACCC8E" + model.Length, new NetworkCredential("root", "pass"), 0, model, false, false, 1, firmware,
                                "127.0.0.12", new DeviceCapabilities(), ProductType.Camera, false);
    }
}
