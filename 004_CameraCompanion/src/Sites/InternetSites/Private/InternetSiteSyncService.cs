/*
 * Synchronizes local sites with the remote internet site service, but only while token credentials
 * are stored. One async lock keeps every server-contacting entry point from overlapping. A full
 * pass pulls the remote site list, uploads local-only sites, syncs the current site only when it
 * is an internet site, and then refreshes the site service. The three public entry points differ
 * mainly in failure handling: one swallows web errors, one reports them as a boolean, and the
 * list-only pass lets them propagate.
 */
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Web;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private
{
    /// <inheritdoc />
    internal class InternetSiteSyncService : IInternetSiteSyncService
    {
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly IInternetSiteListSyncService internetSiteListSyncService;
        private readonly IInternetCurrentSiteSyncService internetCurrentSiteSyncService;
        private readonly IUploadInternetSiteService uploadInternetSiteService;

        /// <summary>
        /// Shared by the three synchronizing methods so a full sync, a current-site sync and a list
        /// sync never overlap; the local-settings method below does not take it.
        /// </summary>
        private readonly AsyncLock synchronizeAsyncLock = new AsyncLock();

        public InternetSiteSyncService(
            ISiteService siteService,
            ITokenCredentialsService tokenCredentialsService,
            IInternetSiteSettingService internetSiteSettingService,
            IInternetSiteListSyncService internetSiteListSyncService,
            IInternetCurrentSiteSyncService internetCurrentSiteSyncService,
            IUploadInternetSiteService uploadInternetSiteService)
        {
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.internetSiteListSyncService = internetSiteListSyncService;
            this.internetCurrentSiteSyncService = internetCurrentSiteSyncService;
            this.uploadInternetSiteService = uploadInternetSiteService;
        }

        /// <inheritdoc />
        public async Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct)
        {
            using (await synchronizeAsyncLock.LockAsync(ct))
            {
                // The version bump runs inside the lock and before the credentials check, so it is
                // saved even when no server sync follows.
                if (incrementLocalVersion)
                {
                    IncrementLocalVersion();
                }

                Log.Info("Start synchronizing with solmeBex.");

                // Without stored credentials the call ends as a quiet no-op rather than failing.
                if (!tokenCredentialsService.HasCredentials)
                {
                    Log.Info("No token credentials.");
                    return;
                }

                try
                {
                    var credentials = tokenCredentialsService.GetCredentials();

                    // Steps run one after another: remote list first, then local-only uploads,
                    // then the current site; RefreshSites comes last so the site service reflects
                    // all of them.
                    await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
                    await uploadInternetSiteService.UploadAllNonInternetSitesAsync(credentials, ct);

                    var currentSite = siteService.CurrentSite;
                    if (currentSite != null && currentSite.IsInternetSite)
                    {
                        await internetCurrentSiteSyncService.SynchronizeSiteAsync(credentials, ct);
                    }

                    siteService.RefreshSites();

                    Log.Info("Finished synchronizing with solmeBex.");
                }
                catch (InvalidCredentialsWebException e)
                {
                    Log.Warn("The token credentials are invalid: {0}", e);
                    // Invalid credentials are removed so later calls take the no-credentials early
                    // return instead of reusing a rejected token; the exception is not rethrown
                    // here.
                    tokenCredentialsService.RemoveCredentials();
                }
                catch (AxisWebException e)
                {
                    // Other web errors are logged and swallowed with credentials kept; steps that
                    // already completed stay applied and RefreshSites is skipped.
                    Log.Warn("An error occurred with the request to SolmeBex. {0}", e);
                }
            }
        }

        /// <inheritdoc />
        public async Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct)
        {
            using (await synchronizeAsyncLock.LockAsync(ct))
            {
                if (incrementLocalVersion)
                {
                    IncrementLocalVersion();
                }

                Log.Info("Start synchronizing current site with solmeBex.");

                if (!tokenCredentialsService.HasCredentials)
                {
                    Log.Info("No token credentials.");
                    // Having nothing to sync counts as success, so the caller gets true.
                    return true;
                }

                try
                {
                    var credentials = tokenCredentialsService.GetCredentials();

                    await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
                    await uploadInternetSiteService.UploadAllNonInternetSitesAsync(credentials, ct);

                    var currentSite = siteService.CurrentSite;
                    if (currentSite != null && currentSite.IsInternetSite)
                    {
                        await internetCurrentSiteSyncService.SynchronizeSiteAsync(credentials, ct);
                    }

                    siteService.RefreshSites();

                    Log.Info("Finished synchronizing current site with solmeBex.");
                }
                catch (InvalidCredentialsWebException e)
                {
                    Log.Warn("The token credentials are invalid: {0}", e);
                    tokenCredentialsService.RemoveCredentials();

                    // Unlike the full sync, invalid credentials reach the caller after being
                    // cleared, while other web errors become a false return below.
                    throw;
                }
                catch (AxisWebException e)
                {
                    Log.Warn("Failed to synchronize current site with SolmeBex. {0}", e);
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public async Task SynchronizeSiteListAsync(CancellationToken ct)
        {
            using (await synchronizeAsyncLock.LockAsync(ct))
            {
                Log.Info("Start synchronizing SiteList with solmeBex.");

                if (!tokenCredentialsService.HasCredentials)
                {
                    Log.Info("No token credentials.");
                    return;
                }

                // This pass has no try/catch and no version bump, so web and credential errors
                // propagate and stored credentials are kept.
                var credentials = tokenCredentialsService.GetCredentials();

                await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
                await uploadInternetSiteService.UploadAllNonInternetSitesAsync(credentials, ct);
                siteService.RefreshSites();

                Log.Info("Finished synchronizing SiteList with solmeBex.");
            }
        }

        /// <summary>
        /// Runs outside the lock and without credentials, so it can execute while a server sync is
        /// in progress.
        /// </summary>
        public void SynchronizeCurrentSiteWithLocalInternetSettings() =>
            internetCurrentSiteSyncService.SynchronizeSiteWithLocalInternetSettings();

        /// <summary>
        /// Reads the stored internet site, increments LocalVersion and writes it back; with no
        /// stored site it does nothing. For example, a stored version of 3 is saved as 4.
        /// </summary>
        private void IncrementLocalVersion()
        {
            var internetSite = internetSiteSettingService.GetInternetSite();
            if (internetSite != null)
            {
                internetSite.LocalVersion++;
                Log.Info("Increments local version to: {0}", internetSite.LocalVersion);
                internetSiteSettingService.SetInternetSite(internetSite);
            }
        }
    }
}
