/*
 * Fills and refreshes a store of downloaded internet sites from SolmeBex and writes the result
 * back to the internet site settings. DownloadAsync first seeds the store from the saved settings
 * and refreshes without synchronizing the site list, while the public UpdateAsync synchronizes the
 * site list first. Both set the store's IsDownloading flag under syncLock, so a second call
 * returns at once while one is running. Cancel signals the token source created by the running
 * refresh, and a cancelled refresh clears the store.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.SignIn.SolmeBex.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetCameraDownloadService : IInternetCameraDownloadService
    {
        private readonly IInternetSiteListSyncService internetSiteListSyncService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly IInternetSiteStore internetSiteStore;
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        /// <summary>
        /// Replaced by each refresh that has credentials; Cancel signals whichever source was
        /// created last.
        /// </summary>
        private CancellationTokenSource cts;
        private readonly object syncLock = new object();

        public InternetCameraDownloadService(IInternetSiteListSyncService internetSiteListSyncService, IInternetSiteService internetSiteService,
            IInternetSiteSettingService internetSiteSettingService, IInternetSiteStore internetSiteStore, ISiteService siteService,
            ITokenCredentialsService tokenCredentialsService)
        {
            this.internetSiteListSyncService = internetSiteListSyncService;
            this.internetSiteService = internetSiteService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.internetSiteStore = internetSiteStore;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task DownloadAsync()
        {
            lock (syncLock)
            {
                // Checking and setting the flag under one lock lets only one caller through when
                // two start together.
                if (internetSiteStore.IsDownloading)
                    return;

                internetSiteStore.IsDownloading = true;
            }

            // Store the local copy of the internet site settings
            foreach (var internetSite in internetSiteSettingService.GetInternetSites())
            {
                // Seeding from settings gives the version comparison in
                // UpdateInternetSiteStoreAsync stored versions to compare against, so unchanged
                // sites are not downloaded again.
                internetSiteStore.StoreSite(internetSite);
            }

            try
            {
                await UpdateAsync(false);
            }
            finally
            {
                // IsDownloading is reset even when UpdateAsync throws an exception it does not catch.
                lock (syncLock)
                    internetSiteStore.IsDownloading = false;
            }
        }

        public async Task UpdateAsync()
        {
            lock (syncLock)
            {
                if (internetSiteStore.IsDownloading)
                    return;

                internetSiteStore.IsDownloading = true;
            }

            try
            {
                Log.Info("Start updating internet cameras");
                await UpdateAsync(true);
                Log.Info("Finished updating internet cameras");
            }
            finally
            {
                lock (syncLock)
                    internetSiteStore.IsDownloading = false;
            }
        }

        public void Cancel()
        {
            Log.Info("Cancel downloading of internet cameras");

            // When no refresh is running, or none has created a token source yet, the store is
            // emptied directly; otherwise the running refresh is signalled and clears the store
            // itself when it catches the TaskCanceledException.
            if (internetSiteStore.IsDownloading && cts != null)
                cts.Cancel();
            else
                internetSiteStore.Clear();
        }

        private async Task UpdateAsync(bool syncSites)
        {
            var credentials = tokenCredentialsService.GetCredentials();
            if (credentials == null)
            {
                Log.Info("Not signed in to SolmeBex");
                return;
            }

            cts = new CancellationTokenSource();

            var ct = cts.Token;
            // Settings are written only when at least one site was downloaded; failures,
            // cancellation and runs that only removed sites leave the saved settings as they were.
            if (await UpdateInternetCamerasAsync(syncSites, credentials, ct))
            {
                internetSiteSettingService.SetInternetSites(internetSiteStore.GetSites());
            }
        }

        private async Task<bool> UpdateInternetCamerasAsync(bool syncSites, TokenCredentials credentials, CancellationToken ct)
        {
            try
            {
                Log.Info("Starting download of internet cameras from SolmeBex...");
                if (syncSites)
                {
                    await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
                }
                var internetSitesUpdated = await UpdateInternetSiteStoreAsync(credentials, ct);
                Log.Info("Download of internet cameras finished.");
                return internetSitesUpdated;
            }
            catch (InvalidCredentialsWebException e)
            {
                Log.Warn("The token credentials are invalid: {0}", e);
                // Dropping the credentials makes later refreshes stop at the sign-in check instead
                // of retrying with the same token.
                tokenCredentialsService.RemoveCredentials();
            }
            catch (AxisWebException e)
            {
                Log.Warn("An error occurred with the request to SolmeBex. {0}", e);
            }
            catch (TaskCanceledException)
            {
                Log.Info("Download of internet cameras cancelled.");
                internetSiteStore.Clear();
            }

            return false;
        }

        private async Task<bool> UpdateInternetSiteStoreAsync(TokenCredentials credentials, CancellationToken ct)
        {
            var internetSitesUpdated = false;

            // localSites is a lazy query over siteService.Sites and is evaluated again at each use
            // below, while storedSites is a copy taken from the store.
            var localSites = siteService.Sites.Where(s => s.IsInternetSite);
            var storedSites = internetSiteStore.GetSites();


            // Remove the stored sites that we don't have locally
            var storedInternetSitesToRemove = storedSites.Where(storedSite => !localSites.Contains(site => storedSite.Id.Equals(site.InternetId)));
            internetSiteStore.RemoveSites(storedInternetSitesToRemove);

            var internetSitesToDownload = localSites.Where(localSite =>
            {
                // The store is keyed by Id, so at most one stored site matches. Example: a local
                // site with InternetVersion 4 is downloaded when the stored version is 3 and
                // skipped when it is 4; with no stored entry, it is always downloaded.
                var storedInternetSite = storedSites.SingleOrDefault(s => s.Id.Equals(localSite.InternetId));
                var remoteHasNewerInternetSite = storedInternetSite == null || localSite.InternetVersion > storedInternetSite.Version;

                return remoteHasNewerInternetSite;
            });
         
            foreach (var localSite in internetSitesToDownload)
            {
                var internetSite = await internetSiteService.GetSiteAsync(localSite, credentials, ct);
                Log.Info("Storing site. LocalSite: {0}, DownLoadedSite {1}",localSite, internetSite);

                // Store or update a new internet site
                internetSiteStore.StoreSite(new StoredInternetSite(localSite.Id, internetSite));
                // The flag turns true on the first download and tells UpdateAsync to persist the
                // store.
                internetSitesUpdated = true;
            }

            return internetSitesUpdated;
        }
    }
}
