using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.DeviceService;
using Axis.Vapix.Simulation;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.Vmd4;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Devices.Firmware.Private.Validation;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Https.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix.Param;
using Telvonex.Firmware.FirmwareInfo.Private;
using Axis.Vapix.Maintenance;
using Common.FileSystem.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class FirmwareTests
    {
        private const string Serial = "ACCC8E000012";

        [Fact]
        public async Task FirmwareServer_NewerReleaseForTheModel_IsListedAndDownloadedIntoTheFirmwareFolder()
        {
            var catalog = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn-" + Guid.NewGuid().ToString("N"));
            FirmwareService.CatalogFolder = catalog;
            Directory.CreateDirectory(Path.Combine(catalog, "P3245-LVE"));
            File.WriteAllText(Path.Combine(catalog, "P3245-LVE", "11.0.89.bin"), "old");
            File.WriteAllText(Path.Combine(catalog, "P3245-LVE", "11.2.5.bin"), "JFFSID=\"11.2.5\"");
            try
            {
                var tokens = await SignedInAsync();
                var products = await new CachedFirmwareService(new FirmwareService(), tokens).GetProductsAsync(new[] { "P3245-LVE" });
                var latest = products.Single().FirmwareList.OrderBy(f => f.Version).Last();
                Assert.True(latest.Version > new FirmwareVersion(SimulatedDevices.TryFind("127.0.0.12").Firmware));

                var files = new FirmwareFileOperations(new FileSystemOperations());
                File.Delete(files.GetFirmwarePath(latest, "P3245-LVE")); // a file already there is not downloaded again
                var path = await new FirmwareDownloadManager(new FirmwareService(), files, tokens).DownloadFirmwareAsync(latest, "P3245-LVE", p => { }, CancellationToken.None);

                Assert.Equal(files.GetFirmwarePath(latest, "P3245-LVE"), path);
                Assert.Equal("JFFSID=\"11.2.5\"", File.ReadAllText(path));
                File.Delete(path);
            }
            finally
            {
                FirmwareService.CatalogFolder = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn");
                Directory.Delete(catalog, true);
            }
        }

        [Fact]
        public async Task FirmwareServer_NotSignedIn_ListsNothing()
        {
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService());

            Assert.Empty(await new CachedFirmwareService(new FirmwareService(), tokens).GetProductsAsync(new[] { "P3245-LVE" }));
        }

        [Fact]
        public async Task Https_UserPicksTheCompanionCertificate_DeviceServesOneMadeForItsSerialAndItIsTrusted()
        {
            SimulatedDevices.Reset();
            var trusted = new TrustedDeviceCertificateCache();
            var dialog = new PickFirst();
            var service = CertificateService(trusted, dialog);

            await service.ConfigureCertificateAsync(ProductType.Camera, Admin, Serial);

            var active = new X509Certificate2(SimulatedDevices.TryFind("127.0.0.12").DeviceCertificates.Single(c => c.Active).Der);
            Assert.Contains("axis-" + Serial.ToLowerInvariant(), active.Subject);
            Assert.True(trusted.TryGetCertificate(Serial, out var info));
            Assert.Equal(active.Thumbprint, info.Thumbprint);
            Assert.Equal(1, dialog.Shown);

            // A second run finds its own certificate active and asks nothing.
            await service.ConfigureCertificateAsync(ProductType.Camera, Admin, Serial);
            Assert.Equal(1, dialog.Shown);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task FirmwareFile_ChosenByHand_11xIsAcceptedAnd12xRefused()
        {
            var validator = new FirmwareValidator(new FirmwareFileInfoReader(new FirmwareFileInfoService()), null);
            async Task<IFirmwareValidationResult> ValidateAsync(string version)
            {
                var path = Path.GetTempFileName();
                File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes(("xx JFFSID=\"" + version + "\" xx").PadRight(0x300, '\0') + "9A1".PadRight(8, '\0') + new string('\0', 16)));
                try
                {
                    return await validator.ValidateFirmwareFileAsync(path, CancellationToken.None);
                }
                finally
                {
                    File.Delete(path);
                }
            }

            Assert.True((await ValidateAsync("11.2.5")).IsValid);
            var refused = await ValidateAsync("12.0.1");
            Assert.False(refused.IsValid);
            Assert.Equal(CameraCompanion.Properties.Resources.FirmwareValidationVersion12NotSupported, refused.GetMessage());
        }

        [Fact]
        public async Task Vmd4Package_ChosenByTheDeviceArchitecture()
        {
            SimulatedDevices.Reset();
            var builder = new Vmd4AcapInfoBuilder(new ParamClientWrapper(new ParamClient(), Converter()));
            var credentials = new NetworkCredential("root", "pass");

            var armv7hf = await builder.BuildAsync(new Device("ACCC8E000011", credentials), CancellationToken.None);
            Assert.True(armv7hf.IsAcapSupported);
            Assert.EndsWith("_armv7hf.eap", armv7hf.FileName);
            Assert.False((await builder.BuildAsync(new Device(Serial, credentials), CancellationToken.None)).IsAcapSupported);
        }

        private static VapixDevice Admin => new VapixDevice("127.0.0.12", 80, new NetworkCredential("root", "pass"));

        private static CertificateConfigurationService CertificateService(ITrustedDeviceCertificateCache trusted, ICertificateSelectorDialogService dialog)
        {
            var cache = new DeviceConnectionInfoCache();
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var converter = Converter(cache);
            var user = new CurrentUserService(null, null, null);
            user.SetCurrentUser(UserAccessLevel.Administrator);
            var connectivity = new ConnectivityService(new HttpConnectivityClientWrapper(converter, new HttpConnectivityClient()), user, null, cache, provider, null, null);
            return new CertificateConfigurationService(trusted, connectivity,
                new DeviceCertificateClient(null, new CertificateClient(), new Common.SystemServices.TimeSource()), new DelayService(), dialog);
        }

        private static ToVapixDeviceConverter Converter(DeviceConnectionInfoCache cache = null)
        {
            cache = cache ?? new DeviceConnectionInfoCache();
            foreach (var d in SimulatedDevices.All)
            {
                cache.AddOrUpdate(new DeviceConnectionInfo(d.SerialNumber, d.Address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            }

            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
        }

        private static async Task<TokenCredentialsService> SignedInAsync()
        {
            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
            tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));
            return tokens;
        }

        /// <summary>The user's choice in the certificate dialog: the application's own certificate, offered first.</summary>
        private sealed class PickFirst : ICertificateSelectorDialogService
        {
            public int Shown { get; private set; }

            public CertificateData ShowCertificateSelectorDialog(string serialNumber, IEnumerable<CertificateData> certificatesCollection, CertificateData selectedCertificate)
            {
                Shown++;
                return certificatesCollection.First();
            }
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
    }
}
