/*
 * Imports a site file either as a new site or as a replacement of an existing site's cameras.
 * ImportSiteAsync reads the file and rejects files newer than the supported format version. It
 * then adds or replaces, depending on whether the requested name is taken and on the caller's
 * replace flag. Both paths validate the camera list before changing anything, write through the
 * camera and device setting services, and finish with an internet-site synchronization. Validation
 * failures are thrown as ImportSiteException and turned into ImportFailed.
 */
namespace CameraCompanion.Sites.Import.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Cameras;
    using NonCameraDevices;
    using Sites.Access.Password;
    using Sites.InternetSites;

    [SingleInstance]
    internal class ImportSiteService : IImportSiteService
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ISiteService siteService;
        private readonly ISiteFileReader siteFileReader;
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;
        private readonly IPasswordService passwordService;
        private readonly IAccsFileVersion accsFileVersion;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public ImportSiteService(
            ICameraListSettingService cameraListSettingService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ISiteService siteService,
            ISiteFileReader siteFileReader,
            ICamerasPerSiteLimitService camerasPerSiteLimitService,
            IPasswordService passwordService,
            IAccsFileVersion accsFileVersion,
            IInternetSiteSyncService internetSiteSyncService)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.siteService = siteService;
            this.siteFileReader = siteFileReader;
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
            this.passwordService = passwordService;
            this.accsFileVersion = accsFileVersion;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        public async Task<ImportResult> ImportSiteAsync(string path, bool replaceIfExisting, string suggestedSiteName)
        {
            // Checked outside the try block, so whatever this check throws reaches the caller
            // instead of becoming ImportFailed.
            Parameter.RequiresNotNullOrWhiteSpace(suggestedSiteName);
            try
            {
                var siteInfo = await this.siteFileReader.ReadFileAsync(path);
                // Only a newer file is refused: with a supported version of 3, a file of version 3
                // or lower is read, while version 4 returns UnreadableFileVersion.
                if (this.accsFileVersion.Value < siteInfo.FileVersion)
                {
                    return ImportResult.UnreadableFileVersion;
                }

                // The name the caller asked about (taken from the file name) is checked here; it
                // can differ from the name stored in the file.
                if (!this.IsSiteNameUsedByAnySite(suggestedSiteName))
                {
                    return await this.AddSiteAsync(suggestedSiteName, siteInfo);
                }

                // When the name is taken and replacement is requested, the site info is rebuilt
                // with the requested name so ReplaceExistingSiteAsync can find the existing site
                // by it.
                if (replaceIfExisting)
                {
                    return await this.ReplaceExistingSiteAsync(new SiteInfo(
                        suggestedSiteName,
                        siteInfo.FileVersion,
                        siteInfo.Cameras,
                        siteInfo.Recorders));
                }

                // When the name is taken but replacement is not requested, a separate site is
                // added under whatever name SuggestNewSiteName returns for the requested one.
                return await this.AddSiteAsync(suggestedSiteName, siteInfo);
            }
            catch (ImportSiteException)
            {
                Log.Warn("The file could not be imported: {0}", path);
                return ImportResult.ImportFailed;
            }
        }

        public bool IsSiteNameUsedByAnySite(string name)
        {
            // An exact Equals match on the name; the control view model also calls this before
            // importing to decide whether to ask about replacement.
            return this.siteService.Sites.FirstOrDefault(site => site.Name.Equals(name)) != null;
        }

        private static bool CompareCameras(StoredCamera cam1, StoredCamera cam2)
        {
            // Two cameras count as the same when both serial number and video source index match,
            // so one device with video sources 0 and 1 gives two distinct entries.
            return cam1.SerialNumber == cam2.SerialNumber && cam1.VideoSourceIndex == cam2.VideoSourceIndex;
        }

        private async Task<ImportResult> AddSiteAsync(string suggestedSiteName, SiteInfo siteInfo)
        {
            // The new site always takes the name from SuggestNewSiteName, not the name stored in
            // the file.
            siteInfo = new SiteInfo(
                this.siteService.SuggestNewSiteName(suggestedSiteName),
                siteInfo.FileVersion,
                siteInfo.Cameras,
                siteInfo.Recorders);

            // Validated before AddSite, so a rejected file leaves no half-created site behind.
            this.ValidateSiteInfo(siteInfo);

            this.AddSite(siteInfo.SiteName);
            this.AddSiteCameras(siteInfo.Cameras);
            this.AddSiteRecorders(siteInfo.Recorders);
            await this.internetSiteSyncService.SynchronizeAsync(false, CancellationToken.None);
            return ImportResult.Successful;
        }

        private async Task<ImportResult> ReplaceExistingSiteAsync(SiteInfo siteInfo)
        {
            this.ValidateSiteInfo(siteInfo);

            // First would throw if no site matched; this path is reached only after
            // IsSiteNameUsedByAnySite found the name.
            var site = this.siteService.Sites.First(s => s.Name == siteInfo.SiteName);
            this.siteService.CurrentSite = site;

            // All cameras of the now-current site are removed and the imported ones are added; its
            // recorders are left unchanged, unlike on the add path.
            RemoveSiteCameras();
            AddSiteCameras(siteInfo.Cameras);
            await internetSiteSyncService.SynchronizeAsync(true, CancellationToken.None);
            return ImportResult.Successful;
        }

        private void ValidateSiteInfo(SiteInfo siteInfo)
        {
            if (!siteInfo.Cameras.Any())
            {
                Log.Error("No cameras to import");
                throw new ImportSiteException();
            }

            // Exceeding the camera limit only logs a warning, and the import still goes ahead.
            if (this.camerasPerSiteLimitService.CameraLimitExceeded(siteInfo.Cameras.Count()))
            {
                Log.Warn("Number of cameras ({0}) exceeds the application camera limit ({1}).", siteInfo.Cameras.Count(), this.camerasPerSiteLimitService.DefaultCameraLimit);
            }

            if (siteInfo.Cameras.Distinct(CompareCameras).Count() != siteInfo.Cameras.Count())
            {
                Log.Error("Duplicate cameras.");
                throw new ImportSiteException();
            }
        }

        private void AddSite(string siteName)
        {
            this.siteService.AddNewCurrentSite(siteName);
            this.passwordService.SetPassword(string.Empty, false);
        }

        private void RemoveSiteCameras()
        {
            this.cameraListSettingService.RemoveRange(this.cameraListSettingService.Cameras.Select(c => c.Id));
        }

        private void AddSiteCameras(System.Collections.Generic.IEnumerable<StoredCamera> cameras)
        {
            this.cameraListSettingService.AddRange(cameras.ToList());
        }

        private void AddSiteRecorders(System.Collections.Generic.IEnumerable<NonCameraDevice> recorders)
        {
            this.nonCameraDeviceSettingService.AddOrUpdate(recorders.ToList());
        }
    }
}
