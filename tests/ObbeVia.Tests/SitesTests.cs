using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.ConfigurationSheet;
using CameraCompanion.Sites.ConfigurationSheet.Private.Composer;
using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;
using CameraCompanion.Sites.Export;
using CameraCompanion.Sites.Export.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using Xunit;

namespace ObbeVia.Tests
{
    public class SitesTests
    {
        [Fact]
        public void SiteList_AddRenameSwitchAndRemove_KeepsTheCurrentSite()
        {
            var list = new ConnectSiteListSettingService();
            var first = new Site("Shop", Guid.NewGuid(), "folder-1", null);
            var second = new Site("Home", Guid.NewGuid(), "folder-2", 3);
            list.AddNewSite(first);
            list.AddNewSite(second);
            list.CurrentSite = second;

            list.RenameSite(second.Id, "Cabin");
            Assert.Equal(new[] { "Shop", "Cabin" }, list.Sites.Select(s => s.Name));
            Assert.Equal("Cabin", list.CurrentSite.Name);
            Assert.Equal(3, list.CurrentSite.InternetVersion);

            // Removing the current site (by cloud id) switches to the first one left.
            Assert.True(list.RemoveSite("folder-2"));
            Assert.Same(first, list.CurrentSite);
            Assert.False(list.RemoveSite("folder-2"));

            // A site not yet in the cloud is removed by its local id; linking it stores the cloud id.
            var local = new Site("Garage", Guid.NewGuid(), null, null);
            list.AddNewSite(local);
            list.SetInternetSiteInfo(first.Id, "folder-1b", 7);
            Assert.Equal("folder-1b", list.CurrentSite.InternetId);
            Assert.True(list.RemoveSite(local.Id.ToString()));
            Assert.Single(list.Sites);
        }

        [Fact]
        public void SiteNameHelper_TakenNameGetsFirstFreeNumber_AndFileNameGivesName()
        {
            var helper = new SiteNameHelper();

            Assert.Equal("Shop (3)", helper.SuggestNewName("Shop", new[] { "shop", "Shop (2)" }));
            Assert.Equal("Office", helper.SuggestNewName("Office", new[] { "Shop" }));
            Assert.Equal("Office", helper.GetSiteNameFromFileName("/tmp/Office.accs"));
        }

        [Fact]
        public void SiteNameSorter_PutsNamesStartingWithTheFilterFirst()
        {
            var names = new[] { "Lab", "abc", "Cabin", "Abbey" }.Where(n => n.ToUpperInvariant().Contains("AB"));

            Assert.Equal(new[] { "Abbey", "abc", "Cabin", "Lab" }, names.OrderBy(n => n, new SiteNameCustomSorter("ab")));
        }

        [Fact]
        public void StringProtector_LocalComputerScope_RoundTrips()
        {
            var protector = new StringProtector();

            var protectedText = protector.ProtectWithLocalComputer("site password");

            Assert.NotEqual("site password", protectedText);
            Assert.Equal("site password", protector.UnprotectWithLocalComputer(protectedText));
        }

        [Fact]
        public async Task SiteFileWriter_WritesVersionThenCameraAndRecorderLines()
        {
            var devices = new ExportDevice[]
            {
                new ExportCamera("192.168.0.90", 80, "ACCC8E000001", "Door", 1, ExportSiteFileConstants.NoRvpLinkForCamera, ProductType.Camera),
                new ExportDevice("192.168.0.91", 80, "ACCC8E000002", "Recorder", ProductType.PritaRo),
            };
            using (var stream = new MemoryStream())
            {
                await new SiteFileWriter().WriteFileAsync(devices, stream);

                var lines = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF').Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("2.0", lines[0]);
                Assert.Equal(ExportSiteFileConstants.CameraLineFirstPart + ";192.168.0.90:80;1;ACCC8E000001;Door;" + ExportSiteFileConstants.NoRvpLinkForCamera, lines[1]);
                Assert.Equal(ExportSiteFileConstants.RecorderLineFirstPart + ";192.168.0.91:80;ACCC8E000002;Recorder", lines[2]);
            }
        }

        [Fact]
        public async Task SheetComposer_WritesAPdfForTheSiteCameras()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            using (var logo = new Bitmap(60, 20))
            using (var snapshot = new Bitmap(64, 36))
            {
                var sheet = new SiteSheetData("Shop", "Companion", "1.0", logo);
                sheet.CameraSheetData.Add(SheetEntry(null, "Name", "Address"));
                sheet.CameraSheetData.Add(SheetEntry(snapshot, "Door", "192.168.0.90"));

                await new SheetComposerService(new PdfCreatorService(), new ImageFileService()).CreateConfigurationSheetAsync(path, sheet);
            }

            var head = File.ReadAllBytes(path).Take(5).ToArray();
            File.Delete(path);
            Assert.Equal("%PDF-", Encoding.ASCII.GetString(head));
        }

        private static CameraSheetData SheetEntry(Image snapshot, params string[] values)
        {
            var entry = new CameraSheetData(snapshot);
            var group = new ConfigurationGroupData("General");
            foreach (var value in values)
            {
                group.CategoryData.Add(value);
            }

            entry.ConfigurationGroups.Add(group);
            return entry;
        }
    }
}
