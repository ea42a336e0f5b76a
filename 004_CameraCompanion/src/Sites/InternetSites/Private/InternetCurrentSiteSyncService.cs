/*
 * Keeps the current site and its copy on SolmeBex in step, deciding on each call whether to push
 * local changes up or pull the server's data down. SynchronizeSiteAsync fetches the server site
 * and pushes only when a local copy exists, has local changes and the server version still matches
 * that copy; in every other case it pulls. A pull saves the internet site settings, renames the
 * current site when the name differs and then synchronizes its devices.
 * SynchronizeSiteWithLocalInternetSettings does the same pull from the saved copy without a
 * network call.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.SignIn.SolmeBex.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetCurrentSiteSyncService : IInternetCurrentSiteSyncService
    {
        private readonly IInternetDevicesSyncService internetDevicesSyncService;

        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ICertificateListSettingsService certificateListSettingsService;

        public InternetCurrentSiteSyncService(IInternetDevicesSyncService internetDevicesSyncService, ICameraListSettingService cameraListSettingService, INonCameraDeviceSettingService nonCameraDeviceSettingService, IInternetSiteService internetSiteService, IInternetSiteSettingService internetSiteSettingService,
            ISiteListSettingService siteListSettingService,
            ITokenCredentialsService tokenCredentialsService, ICertificateListSettingsService certificateListSettingsService)
        {
            this.internetDevicesSyncService = internetDevicesSyncService;
            this.internetSiteService = internetSiteService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.siteListSettingService = siteListSettingService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.certificateListSettingsService = certificateListSettingsService;
            this.cameraListSettingService = cameraListSettingService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
        }

        public async Task SynchronizeSiteAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var currentSite = siteListSettingService.CurrentSite;

            Log.Info($"Synchronize current site. {currentSite}");

            var localInternetSite = internetSiteSettingService.GetInternetSite();

            var internetSite = await internetSiteService.GetSiteAsync(currentSite, credentials, ct);

            // Example: a local copy with Version 5 and LocalVersion 6 against a server at version
            // 5 is pushed; if the server is at 7, the server's data is pulled over the local copy.
            // With no local copy, the server's data is pulled.
            if (localInternetSite != null && IsLocalSiteChanged(localInternetSite) && !SolmeBexChanged(localInternetSite, internetSite))
            {
                await UpdateInternetSiteAsync(credentials, ct);
            }
            else
            {
                SynchronizeCurrentSite(currentSite, internetSite);
            }
        }

        public void SynchronizeSiteWithLocalInternetSettings()
        {
            var currentSite = siteListSettingService.CurrentSite;

            Log.Info($"Synchronize current site with local copy of internet site settings. {currentSite}");

            var internetSite = internetSiteSettingService.GetInternetSite();
            // With no saved copy there is nothing to apply, so the current site is left unchanged.
            if (internetSite != null)
            {
                SynchronizeCurrentSite(currentSite, internetSite);
            }
        }

        private static bool SolmeBexChanged(InternetSite localInternetSite, InternetSite internetSite)
        {
            return localInternetSite.Version != internetSite.Version;
        }

        private static bool IsLocalSiteChanged(InternetSite localInternetSite)
        {
            // A copy counts as locally changed whenever its LocalVersion differs from its Version,
            // in either direction.
            return localInternetSite.LocalVersion != localInternetSite.Version;
        }

        private void SynchronizeCurrentSite(Site currentSite, InternetSite internetSite)
        {
            Log.Info($"Update current site {currentSite} with data from SolmeBex: {internetSite}");

            // Settings are recorded before the rename and device sync, so the site already carries
            // the new internet identifier and version when those steps run.
            SetInternetSiteSettings(internetSite);

            if (currentSite.Name != internetSite.Name)
            {
                siteListSettingService.RenameSite(currentSite.Id, internetSite.Name);
            }

            internetDevicesSyncService.SynchronizeCurrentSiteDevices(internetSite);
        }

        private void SetInternetSiteSettings(InternetSite internetSite)
        {
            // Links the current site to the server site's Id and Version, then saves the whole
            // internet site as the local copy that later calls compare against.
            siteListSettingService.SetInternetSiteInfo(siteListSettingService.CurrentSite.Id, internetSite.Id, internetSite.Version);
            internetSiteSettingService.SetInternetSite(internetSite);
        }

        private async Task UpdateInternetSiteAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info($"Update SolmeBex site with current site: {siteListSettingService.CurrentSite}");
            try
            {
                await internetSiteService.ReplaceSiteAsync(siteListSettingService.CurrentSite, cameraListSettingService.Cameras, nonCameraDeviceSettingService.GetDevices(), certificateListSettingsService.GetCertificates(), credentials, ct);

                // The site is read back after the replace so that the saved copy carries the
                // version the server now holds; if the replace throws, no settings are changed.
                var internetSite = await internetSiteService.GetSiteAsync(siteListSettingService.CurrentSite, credentials, ct);
                SetInternetSiteSettings(internetSite);
            }
            catch (InvalidCredentialsWebException e)
            {
                Log.Warn($"The token credentials are invalid. Could not update site: {e}");
                // Cancellation exceptions are not caught in this method and reach the caller of
                // SynchronizeSiteAsync.
                tokenCredentialsService.RemoveCredentials();
            }
            catch (AxisWebException e)
            {
                Log.Warn($"An error occurred with the request to SolmeBex. Could not update site: {e}");
            }
        }
    }
}
