using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LogIn;
using CameraCompanion.LogIn.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency;
using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.CreateSite.Private;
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
using CameraCompanion.Sites.Import.Private;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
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

        [Fact]
        public void CreateSite_SuggestsAFreeName_ChecksNameAndPassword_AndSwitchesOnlyToListedSites()
        {
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            var changes = 0;
            sites.CurrentSiteChanged += (s, e) => changes++;

            var shop = sites.AddNewCurrentSite(sites.SuggestNewSiteName());
            var home = sites.AddNewSite("Home");
            var nameRule = new SiteNameValidationRule(sites);
            var confirmRule = new ConfirmPasswordValidationRule(() => "secret");

            Assert.Equal("My site", shop.Name);
            Assert.Equal("My site (2)", sites.SuggestNewSiteName());
            Assert.False(nameRule.Validate("Home "));
            Assert.False(nameRule.Validate("a;b"));
            Assert.True(nameRule.Validate("Cabin"));
            Assert.True(confirmRule.Validate("secret"));
            Assert.False(confirmRule.Validate("Secret"));
            Assert.False(new CameraCompanion.Common.UI.ValidationRules.PasswordValidationRule("empty").Validate("pässword"));

            sites.CurrentSite = home;
            sites.CurrentSite = home;
            Assert.Equal(new[] { "My site", "Home" }, sites.Sites.Select(s => s.Name));
            Assert.Equal(2, changes);
            Assert.Throws<InvalidOperationException>(() => sites.CurrentSite = new Site("Elsewhere", Guid.NewGuid(), null, null));
        }

        [Fact]
        public void CreateSite_WithoutASitePassword_StillRefusesATakenName()
        {
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            sites.AddNewCurrentSite("Shop");
            var page = new CreateSiteControlViewModel(sites, null) { SiteName = "Shop", UseSitePassword = false };

            Assert.False(page.CanNavigateToNext);
            page.SiteName = "Cabin";
            Assert.True(page.CanNavigateToNext);
        }

        [Fact]
        public void SiteList_RenamesASite_BeforeAnySiteIsCurrent()
        {
            var list = new ConnectSiteListSettingService();
            var site = new Site("Shop", Guid.NewGuid(), "folder-1", 1);
            list.AddNewSite(site);
            var renamed = 0;
            list.SiteNameChanged += (s, e) => renamed++;

            list.RenameSite(site.Id, "Cabin");

            Assert.Equal("Cabin", Assert.Single(list.Sites).Name);
            Assert.Equal(1, renamed);
        }

        private class DefaultName : Common.Settings.ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }

        [Fact]
        public void CamerasPerSiteLimit_SixteenIsReachedAndSeventeenExceeds()
        {
            var setting = new CameraLimit();
            setting.SetSettingsService(new NothingStored());
            var limit = new CamerasPerSiteLimitService(setting);

            Assert.False(limit.CameraLimitReached(15));
            Assert.True(limit.CameraLimitReached(16));
            Assert.False(limit.CameraLimitExceeded(16));
            Assert.True(limit.CameraLimitExceeded(17));
        }

        [Fact]
        public void CaptureFrequencyStep_RegionGivesMainsFrequency_AndLocationFallsBackToTheRegion()
        {
            var frequency = new PowerLineFrequency();

            // Under Mono there is no kernel32, so the location is the current region's geo id.
            Assert.Equal(RegionInfo.CurrentRegion.GeoId, new LocationService().GetCurrentLocation());
            Assert.Equal(RegionFrequency.AC60Hz, frequency.GetFrequency(244));
            Assert.Equal(RegionFrequency.AC50Hz, frequency.GetFrequency(221));
            Assert.Equal(RegionFrequency.AC50And60Hz, frequency.GetFrequency(122));
        }

        [Fact]
        public async Task LogInTaskHandler_WrongPasswordBeatsNoContact_AndOkGivesItsAccessLevel()
        {
            var handler = new LoginTaskHandler();

            var wrong = await handler.TryLogInUntilFirstSuccessOrAllFailedAsync(new[] { Result(LogInResultForDevice.InvalidCredentials), NoContact() }, CancellationToken.None);
            var right = await handler.TryLogInUntilFirstSuccessOrAllFailedAsync(new[] { NoContact(), Result(LogInResultForDevice.Ok, UserAccessLevel.Operator) }, CancellationToken.None);
            var none = await handler.TryLogInUntilFirstSuccessOrAllFailedAsync(new[] { NoContact() }, CancellationToken.None);

            Assert.Equal(LogInResult.InvalidCredentials, wrong.LogInResult);
            Assert.Equal(LogInResult.Ok, right.LogInResult);
            Assert.Equal(UserAccessLevel.Operator, right.UserAccessLevel);
            Assert.Equal(LogInResult.NoContact, none.LogInResult);
        }

        [Fact]
        public async Task SiteLogIn_WrongThenRightPassword_OnTheSiteDevices_WithOneOutOfContact()
        {
            SimulatedDevices.Reset();
            SimulatedDevices.TryFindBySerialNumber("ACCC8E000011").Users.Add(new SimulatedUser { Name = "ACCAdmin", Password = "site-pw" });
            var converter = new ToVapixDeviceConverter(null, null, Set(new UseHttp()));
            var verifier = new UserCredentialsVerifier(new CredentialsVerifier(new ParamClientWrapper(new ParamClient(), converter), converter),
                Set(new CameraAdminUserName()), Set(new CameraOperatorUserName()), Set(new CameraViewerUserName()));
            var devices = new DeviceLogInService(verifier, null);
            var handler = new LoginTaskHandler();
            Task<DeviceLogInResultBase>[] LogIn(string password) => new[] { "127.0.0.50", "127.0.0.11" }.Select(address =>
                devices.TryLogInAsync(new LogInConnectionInfo(new DeviceConnectionInfo(address == "127.0.0.11" ? "ACCC8E000011" : "ACCC8E000050", address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)), LogInApi.CameraParametersCgi), password, CancellationToken.None)).ToArray();

            var wrong = LogIn("wrong");
            var right = LogIn("site-pw");

            Assert.IsType<NoContactDeviceLogInResult>(await wrong[0]);
            Assert.Equal(LogInResult.InvalidCredentials, (await handler.TryLogInUntilFirstSuccessOrAllFailedAsync(wrong, CancellationToken.None)).LogInResult);
            var ok = await handler.TryLogInUntilFirstSuccessOrAllFailedAsync(right, CancellationToken.None);
            Assert.Equal(LogInResult.Ok, ok.LogInResult);
            Assert.Equal(UserAccessLevel.Administrator, ok.UserAccessLevel);
        }

        [Fact]
        public async Task ExportedSite_ImportsBackWithTheSameCamerasAndRecorder()
        {
            var path = Path.Combine(Path.GetTempPath(), "Shop.accs");
            using (var file = File.Create(path))
            {
                await new SiteFileWriter().WriteFileAsync(new ExportDevice[]
                {
                    new ExportCamera("127.0.0.11", 80, "ACCC8E000011", "Door", 0, ExportSiteFileConstants.NoRvpLinkForCamera, ProductType.Camera),
                    new ExportCamera("127.0.0.12", 8080, "ACCC8E000012", "Yard", 1, "ACCC8E000099", ProductType.Camera),
                    new ExportDevice("127.0.0.19", 80, "ACCC8E000099", "Recorder", ProductType.PritaRo),
                }, file);
            }

            var site = await new SiteFileReader(new TextReaderService(), new AccsFileVersion()).ReadFileAsync(path);
            File.Delete(path);

            Assert.Equal("Shop", site.SiteName);
            Assert.Equal(new[] { "Door 127.0.0.11:80 ACCC8E000011 0 ", "Yard 127.0.0.12:8080 ACCC8E000012 1 ACCC8E000099" },
                site.Cameras.Select(c => $"{c.Name} {c.Address}:{c.Port} {c.SerialNumber} {c.VideoSourceIndex} {string.Join(",", c.CameraLinks.Select(l => l.SerialNumber))}"));
            var recorder = Assert.Single(site.Recorders);
            Assert.Equal("ACCC8E000099 127.0.0.19:80", $"{recorder.SerialNumber} {recorder.Address}:{recorder.HttpPort}");
        }

        [Fact]
        public async Task SiteExportService_ExportsTheSite_AndImportSiteService_AddsItBackAsANewCurrentSite()
        {
            var path = Path.Combine(Path.GetTempPath(), "Shop.accs");
            var (cameras, recorders, sites, _) = SiteServices();
            cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, "ACCC8E000011", 0) });
            recorders.AddOrUpdate(new[] { new CameraCompanion.NonCameraDevices.NonCameraDevice("Recorder",
                new DeviceConnectionInfo("ACCC8E000019", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)), ProductType.PritaRo) });
            await new SiteExportService(new SiteFileWriter(), new NoInternetSite(), cameras, recorders, new Common.FileSystem.Private.FileSystemOperations()).ExportSiteToFileAsync(path);

            var (newCameras, newRecorders, newSites, import) = SiteServices();
            newSites.AddNewCurrentSite("Shop");
            var result = await import.ImportSiteAsync(path, false, "Shop");
            File.Delete(path);

            Assert.Equal(CameraCompanion.Sites.Import.ImportResult.Successful, result);
            Assert.Equal("Shop (2)", newSites.CurrentSite.Name);
            Assert.Equal("Door 127.0.0.11:80 ACCC8E000011", string.Join(",", newCameras.Cameras.Select(c => $"{c.Name} {c.Address}:{c.Port} {c.SerialNumber}")));
            Assert.Equal("ACCC8E000019 127.0.0.19:80", string.Join(",", newRecorders.GetDevices().Select(d => $"{d.SerialNumber} {d.Address}:{d.HttpPort}")));
        }

        [Fact]
        public async Task ImportSiteService_ReplacesTheSiteTheUserConfirmed_WhenTheFileNameHasASpaceBeforeItsExtension()
        {
            var path = Path.Combine(Path.GetTempPath(), "Shop .accs");
            using (var file = File.Create(path))
            {
                await new SiteFileWriter().WriteFileAsync(new ExportDevice[]
                {
                    new ExportCamera("127.0.0.11", 80, "ACCC8E000011", "Door", 0, ExportSiteFileConstants.NoRvpLinkForCamera, ProductType.Camera),
                }, file);
            }

            var (cameras, _, sites, import) = SiteServices();
            sites.AddNewCurrentSite("Shop");
            cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Yard", "127.0.0.12", 80, null, "ACCC8E000012", 0) });
            // The import page asks about the name it takes from the file name, and the user confirms the replace.
            var result = await import.ImportSiteAsync(path, true, new SiteNameHelper().GetSiteNameFromFileName(path));
            File.Delete(path);

            Assert.Equal(CameraCompanion.Sites.Import.ImportResult.Successful, result);
            Assert.Equal("Shop", Assert.Single(sites.Sites).Name);
            Assert.Equal("Door", Assert.Single(cameras.Cameras).Name);
        }

        /// <summary>The program's site services on an in-memory settings store (no cloud site, nothing to sync).</summary>
        private static (CameraListSettingService, CameraCompanion.NonCameraDevices.Private.NonCameraDeviceSettingService, ConnectSiteService, ImportSiteService) SiteServices()
        {
            var store = new MemoryStore();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var limit = new CamerasPerSiteLimitService(In(new CameraLimit()));
            var cameras = new CameraListSettingService(In(new CameraList()), limit);
            var recorders = new CameraCompanion.NonCameraDevices.Private.NonCameraDeviceSettingService(In(new NonCameraDeviceList()), null, new SiteSession(null, null, null));
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null);
            var import = new ImportSiteService(cameras, recorders, sites, new SiteFileReader(new TextReaderService(), new AccsFileVersion()), limit,
                new PasswordService(In(new SitePassword()), new StringProtector()), new AccsFileVersion(), new NothingToSync());
            return (cameras, recorders, sites, import);
        }

        private class MemoryStore : Common.Settings.ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class NoInternetSite : CameraCompanion.Sites.InternetSites.IInternetSiteSettingService
        {
            public CameraCompanion.Sites.InternetSites.InternetSite GetInternetSite() => null;
            public System.Collections.Generic.IEnumerable<CameraCompanion.Sites.InternetSites.StoredInternetSite> GetInternetSites() => null;
            public void SetInternetSite(CameraCompanion.Sites.InternetSites.InternetSite internetSite) { }
            public void SetInternetSites(System.Collections.Generic.IEnumerable<CameraCompanion.Sites.InternetSites.StoredInternetSite> storedInternetSites) { }
        }

        private class NothingToSync : CameraCompanion.Sites.InternetSites.IInternetSiteSyncService
        {
            public Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct) => Task.CompletedTask;
            public Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct) => Task.FromResult(false);
            public Task SynchronizeSiteListAsync(CancellationToken ct) => Task.CompletedTask;
            public void SynchronizeCurrentSiteWithLocalInternetSettings() { }
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, CameraCompanion.Devices.DeviceConnection.IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private static T Set<T>(T setting) where T : Common.Settings.ISetting
        {
            setting.SetSettingsService(new NothingStored());
            return setting;
        }

        // A settings store with nothing saved yet: every setting reads its default.
        private class NothingStored : Common.Settings.ISettingsService
        {
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) { }
        }

        private static Task<DeviceLogInResultBase> NoContact() => Task.FromResult<DeviceLogInResultBase>(new NoContactDeviceLogInResult("ACCC8E000002"));

        private static Task<DeviceLogInResultBase> Result(LogInResultForDevice result, UserAccessLevel level = UserAccessLevel.Unknown)
        {
            var connection = new LogInConnectionInfo(new DeviceConnectionInfo("ACCC8E000001", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)), LogInApi.CameraParametersCgi);
            return Task.FromResult<DeviceLogInResultBase>(new ConnectableDeviceLogInResult(connection, result, level));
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
