using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.Finish.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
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
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), new AxisOAuthEndpointsService(), client));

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

        private static WizardCamera Camera(string model, string firmware)
            => new WizardCamera(model, "ACCC8E" + model.Length, new NetworkCredential("root", "pass"), 0, model, false, false, 1, firmware,
                                "127.0.0.12", new DeviceCapabilities(), ProductType.Camera, false);
    }
}
