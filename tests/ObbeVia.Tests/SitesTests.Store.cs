using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using Common.Mediating.Private;
using Common.Settings;
using Common.Settings.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public partial class SitesStoreTests
    {
        [Fact]
        public async Task CreatedSites_AreStoredInTheSettingsFiles_AndReadBackAfterARestart()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SitesStore", Guid.NewGuid().ToString("N"))).FullName;
            var (sites, create, cameras) = Program(folder);
            var camera = new AddableCamera(CameraId.NewId(), "Door", new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)),
                                           new NetworkCredential("root", "pass"), 0, null);
            await create.CreateSiteAsync("Shop", "site-pw", new[] { camera }, Enumerable.Empty<NonCameraDevice>());
            var home = sites.AddNewSite("Home");
            var garage = sites.AddNewSite("Garage");

            // Local sites (no cloud folder) are renamed and removed on this computer only.
            await sites.RenameSiteAsync("Store");
            Assert.True(await sites.RemoveSiteAsync(garage.Id.ToString()));
            Assert.Equal("Door", cameras.Cameras.Single().Name);

            var (restarted, _, restartedCameras) = Program(folder);
            Assert.Equal(new[] { "Store", "Home" }, restarted.Sites.Select(s => s.Name));
            Assert.Equal("Store", restarted.CurrentSite.Name);
            Assert.Equal("Door 127.0.0.11 ACCC8E000011", string.Join(",", restartedCameras.Cameras.Select(c => $"{c.Name} {c.Address} {c.SerialNumber}")));

            // The camera list belongs to the site it was added to.
            restarted.CurrentSite = restarted.Sites.Single(s => s.Id == home.Id);
            Assert.Empty(restartedCameras.Cameras);
            Directory.Delete(folder, true);
        }

        /// <summary>The program's site chain on the settings files in the folder, as a new start of the program builds it.</summary>
        private static (ConnectSiteService, CreateSiteService, CameraListSettingService) Program(string folder)
        {
            var currentSite = new CurrentSite();
            var settings = SettingsOn(folder, currentSite);
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(settings); return setting; }
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), new SiteListSettingService(In(new SiteList()), currentSite), null, null, null);
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            var changes = new DeviceCollectionChangeMediator();
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            var composer = new CameraListComposer(null, new NetworkCredentialsService(users, passwords), new ExternalDeviceConfigurationHelper());
            var cameras = new CameraService(list, composer, Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var addDevices = new AddDeviceToSiteService(cameras, new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session), null,
                                                        new NothingToSync(), composer, new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache()));
            return (sites, new CreateSiteService(sites, addDevices, session), list);
        }

        private static ISettingsService SettingsOn(string folder, CurrentSite currentSite)
        {
            var serializer = new SettingsSerializer();
            var upgrade = new SettingsUpgradeService();
            var version = new SettingsVersion();
            var path = new Value(folder);
            ApplicationSiteSettingsRepository siteRepository = null;
            var service = new SettingsService(
                new ApplicationSettingsRepository(new ApplicationSettingsFileHandler(path, new Value("ApplicationSettings.xml")), serializer, upgrade, version),
                new UserSettingsRepository(new UserSettingsFileHandler(path, new Value("UserSettings.xml")), serializer, upgrade, version),
                new Lazy<IUserSiteSettingsRepository>(() => new UserSiteSettingsRepository(new UserSiteSettingsFileHandler(path, new Value("UserSiteSettings.xml")), serializer, upgrade, version, currentSite)),
                new Lazy<IApplicationSiteSettingsRepository>(() => siteRepository));
            currentSite.SetSettingsService(service);

            // The (single) site repository, taken directly at the start, before a site exists (as CamerasFromOtherSitesService does).
            siteRepository = new ApplicationSiteSettingsRepository(new ApplicationSiteSettingsFileHandler(path, new Value("ApplicationSiteSettings.xml")), serializer, upgrade, version, currentSite);
            return service;
        }

        // The folder and file names the settings files are kept under (the program reads them from its product settings).
        private class Value : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath, IApplicationSettingsFileName,
            IUserSettingsFileName, IUserSiteSettingsFileName, IApplicationSiteSettingsFileName
        {
            public Value(string value) : base(value) { }
        }

        private class DefaultName : ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }

        private class NothingToSync : CameraCompanion.Sites.InternetSites.IInternetSiteSyncService
        {
            public Task SynchronizeAsync(bool incrementLocalVersion, System.Threading.CancellationToken ct) => Task.CompletedTask;
            public Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, System.Threading.CancellationToken ct) => Task.FromResult(false);
            public Task SynchronizeSiteListAsync(System.Threading.CancellationToken ct) => Task.CompletedTask;
            public void SynchronizeCurrentSiteWithLocalInternetSettings() { }
        }
    }
}
