/*
 * Logs in to the current site on a background task. It first synchronizes the site with the
 * Internet service, falling back to local Internet settings when there are no cameras. It then
 * initializes the certificate caches with the camera list, makes the login attempt, and starts a
 * session on success. The site id is captured before the work starts and checked again after the
 * attempt, so a site removed or replaced meanwhile is reported instead of logged in to.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.LogIn.Private
{
    internal class LogInService : ILogInService
    {
        private readonly ILogInAttemptService logInAttemptService;
        private readonly ISiteService siteService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ISiteSession siteSession;
        private readonly ICertificateCachesInitializer certificateCachesInitializer;
        private readonly IPasswordService passwordService;

        public LogInService(ILogInAttemptService logInAttemptService,
                            ISiteService siteService,
                            IInternetSiteSyncService internetSiteSyncService,
                            ICameraListSettingService cameraListSettingService,
                            ISiteSession siteSession,
                            ICertificateCachesInitializer certificateCachesInitializer,
                            IPasswordService passwordService)
        {
            this.logInAttemptService = logInAttemptService;
            this.siteService = siteService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.cameraListSettingService = cameraListSettingService;
            this.siteSession = siteSession;
            this.certificateCachesInitializer = certificateCachesInitializer;
            this.passwordService = passwordService;
        }

        /// <summary>
        /// Logs in with the password and save choice already held by the password service.
        /// </summary>
        public Task<LogInResult> LogInConnectAsync(CancellationToken ct)
        {
            return LogInAsync(passwordService.Password, passwordService.SavePassword, ct);
        }

        public Task<LogInResult> LogInAsync(string password, bool savePassword, CancellationToken ct)
        {
            // Captured before the background work starts, so the later comparison can tell whether
            // the current site changed while the login was running.
            var currentSiteName = siteService.CurrentSite?.Name ?? string.Empty;
            var currentSiteId = siteService.CurrentSite?.Id ?? Guid.Empty;

            Log.Info("LogIn - Started. Site Id: {0} ({1})", currentSiteId, currentSiteName);

            // Passing ct to Task.Run means an already cancelled token cancels the task before the
            // delegate runs; the linked source is disposed when the work ends.
            return Task.Run(async () =>
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    var synchronizationFailed = !await internetSiteSyncService.SynchronizeCurrentSiteAsync(false, cts.Token);
                    // Runs before the certificate caches are initialized, so a fallback sync can
                    // take effect before the camera list is read.
                    SynchronizeCurrentSiteWithLocalInternetSettingsIfNeeded(synchronizationFailed);
                    certificateCachesInitializer.Initialize(cameraListSettingService.Cameras);

                    // Unable to sync an Internet site AND it has no local cameras, so we can't do anything
                    if (!HasCameras() && synchronizationFailed && (siteService.CurrentSite?.IsInternetSite ?? false))
                    {
                        return LogInResult.SiteSyncFailed;
                    }

                    var result = await logInAttemptService.PerformLogInAsync(password, cts.Token);

                    // This check wins over the login result, so even a successful attempt returns
                    // SiteRemoved when the site is gone or is no longer the current one.
                    if (siteService.CurrentSite == null || currentSiteId != siteService.CurrentSite.Id)
                    {
                        Log.Info("The site ({0}) have been removed by another client.", currentSiteId);
                        return LogInResult.SiteRemoved;
                    }

                    if (result.LogInResult == LogInResult.Ok)
                    {
                        Log.Info("LogIn - Successful. Access Level{0}, Site id: {1}", result.UserAccessLevel, currentSiteId);

                        // A session is started only for Ok; every other result is returned without
                        // one.
                        siteSession.StartSession(result.UserAccessLevel, password, savePassword);
                    }

                    Log.Info("LogIn - result: {0}, Access Level{1}, Site id {2}", result.LogInResult, result.UserAccessLevel, currentSiteId);

                    return result.LogInResult;
                }
            }, ct);
        }

        /// <summary>
        /// Falls back to local Internet settings only when the sync failed and no cameras are known
        /// locally, since otherwise there is nothing to log in to.
        /// </summary>
        private void SynchronizeCurrentSiteWithLocalInternetSettingsIfNeeded(bool synchFailed)
        {
            if (!HasCameras() && synchFailed)
            {
                internetSiteSyncService.SynchronizeCurrentSiteWithLocalInternetSettings();
            }
        }

        private bool HasCameras()
        {
            return cameraListSettingService.Cameras.Any();
        }
    }
}
