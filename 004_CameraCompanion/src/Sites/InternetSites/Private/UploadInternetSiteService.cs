/*
 * Uploads local-only sites to the internet site service and resolves name clashes the server
 * reports. Each upload sends the site's cameras, other devices and the certificate list; on
 * success the returned internet id and version are stored against the local site id. When the
 * server reports an existing site with the same name, the local site is either dropped as a
 * duplicate of that internet site or renamed and uploaded again, which can repeat until a name is
 * accepted.
 */
using Axis.Core.Logging;
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using Common.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class UploadInternetSiteService : IUploadInternetSiteService
    {
        private readonly ISiteService siteService;
        private readonly IApplicationSiteSettingsRepository applicationSiteSettingsRepository;
        private readonly IInternetSiteService internetSiteService;
        private readonly IAddInternetSiteService addInternetSiteService;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetSiteListSyncService internetSiteListSyncService;
        private readonly ISiteSession siteSession;
        private readonly ICertificateListSettingsService certificateListSettingsService;

        public UploadInternetSiteService(
            ISiteService siteService,
            IApplicationSiteSettingsRepository applicationSiteSettingsRepository,
            IInternetSiteService internetSiteService,
            IAddInternetSiteService addInternetSiteService,
            ISiteListSettingService siteListSettingService,
            IInternetSiteListSyncService internetSiteListSyncService,
            ISiteSession siteSession,
            ICertificateListSettingsService certificateListSettingsService)
        {
            this.siteService = siteService;
            this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
            this.internetSiteService = internetSiteService;
            this.addInternetSiteService = addInternetSiteService;
            this.siteListSettingService = siteListSettingService;
            this.internetSiteListSyncService = internetSiteListSyncService;
            this.siteSession = siteSession;
            this.certificateListSettingsService = certificateListSettingsService;
        }

        /// <inheritdoc />
        public async Task UploadAllNonInternetSitesAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Uploading Non-Internet sites");
            // ToList starts every upload at once, so sites upload concurrently; with no local-only
            // sites the list is empty and WhenAll completes immediately.
            await Task.WhenAll(siteService.Sites.Where(s => !s.IsInternetSite)
                .Select(notUploadedSite => UploadNonInternetSiteAsync(notUploadedSite, credentials, ct)).ToList());
        }

        /// <inheritdoc />
        public async Task UploadNonInternetSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Uploads existing non-internet site to internet. id: {0}, name: {1}", siteToUpload.Id, siteToUpload.Name);

            var cameras = applicationSiteSettingsRepository.GetCamerasForSite(siteToUpload.Id);
            var otherDevices = applicationSiteSettingsRepository.GetOtherDevicesForSite(siteToUpload.Id);
            // The certificate list is not filtered by site, so each upload sends every stored
            // certificate.
            var certificates = this.certificateListSettingsService.GetCertificates();

            // These stay null and false unless the server rejects the name; any other exception
            // from AddSiteAsync propagates.
            IEnumerable<Site> sites = null;
            bool existingName = false;
            try
            {
                var addedInternetSite = await addInternetSiteService.AddSiteAsync(siteToUpload, cameras, otherDevices, certificates, credentials, ct);

                siteListSettingService.SetInternetSiteInfo(siteToUpload.Id, addedInternetSite.InternetId, addedInternetSite.InternetVersion);
            }
            catch (ExistingSiteException e)
            {
                Log.Info("A site with the same name already exists: {0}", e);
                sites = e.ExistingSites;
                existingName = true;
            }

            if (existingName)
            {
                // Looks for an exact, case-sensitive name match among the sites carried by the
                // exception; if none matches, the duplicate check is skipped and the site is
                // renamed.
                var siteOnInternetWithSameName = sites.FirstOrDefault(s => s.Name == siteToUpload.Name);
                if (siteOnInternetWithSameName != null)
                {
                    // The current site of a logged-in session is never discarded as a duplicate;
                    // it always takes the rename path.
                    if (!(siteSession.IsLoggedIn && siteService.CurrentSite.Id == siteToUpload.Id))
                    {
                        if (await IsDuplicateSiteAsync(siteOnInternetWithSameName, credentials, cameras, ct))
                        {
                            Log.Info("Duplicate sites with name {0} exist.", siteOnInternetWithSameName);
                            RemoveLocalDuplicateSite(siteToUpload, siteOnInternetWithSameName);
                            return;
                        }
                    }
                }

                // Reached when the names clash but the site is not a duplicate, is the open
                // current site, or has no matching name in the returned list.
                await RenameAndSyncLocalSiteAsync(siteToUpload, credentials, ct);
            }
        }

        /// <summary>
        /// Two sites count as duplicates when they hold the same number of cameras and every local
        /// camera has an internet camera with equal serial number and video source index. For
        /// example, local (A,0),(B,1) against internet (B,1),(A,0) is a duplicate, while internet
        /// (A,0),(A,1) is not because B is missing. Other devices are not compared.
        /// </summary>
        private async Task<bool> IsDuplicateSiteAsync(Site siteOnInternetWithSameName, TokenCredentials credentials, IEnumerable<StoredCamera> cameras, CancellationToken ct)
        {
            var internetSite = await internetSiteService.GetSiteAsync(siteOnInternetWithSameName, credentials, ct);
            if (cameras.Count() != internetSite.Cameras.Count())
            {
                return false;
            }

            foreach (var storedCamera in cameras)
            {
                if (!internetSite.Cameras.Contains(c => c.SerialNumber == storedCamera.SerialNumber && c.VideoSource == storedCamera.VideoSourceIndex))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// If the local copy is the current site, current switches to the local entry with the
        /// internet site's id before removal; First requires that entry to exist.
        /// </summary>
        private void RemoveLocalDuplicateSite(Site siteToUpload, Site siteOnInternetWithSameName)
        {
            if (siteToUpload.Id == siteService.CurrentSite.Id)
            {
                siteService.CurrentSite = siteService.Sites.First(site => site.InternetId == siteOnInternetWithSameName.InternetId);
            }

            siteListSettingService.RemoveSite(siteToUpload.Id.ToString());
        }
        
        private async Task RenameAndSyncLocalSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Renaming and syncing local site {0}. ", siteToUpload);
            
            // Sync before uploading so we have updated site list on cloud
            await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
            // The new name comes from SuggestNewSiteName, and the site is then re-read from the
            // settings service so the retry uploads the stored, renamed entry.
            siteListSettingService.RenameSite(siteToUpload.Id, siteService.SuggestNewSiteName(siteToUpload.Name));
            // The retry goes back through UploadNonInternetSiteAsync, so a suggested name that is
            // also taken leads to another rename.
            siteToUpload = siteListSettingService.Sites.First(s => s.Id == siteToUpload.Id);
            
            // Now try to upload again
            await UploadNonInternetSiteAsync(siteToUpload, credentials, ct);
        }

    }
}
