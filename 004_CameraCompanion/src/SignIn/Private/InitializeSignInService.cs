/*
 * Decides at startup whether the user must sign in, and drives that sign-in. SignInIfNeededAsync
 * first calls IsSignInRequiredAsync, which checks any stored token credentials by length and by
 * probing them with a site-list sync, and removes credentials that fail. When sign-in is required
 * it opens the sign-in window. Otherwise, for a user without credentials, it may show an
 * information prompt once, after which the setting is cleared; answering Yes opens the sign-in
 * dialog. Both paths first check that the OAuth server is reachable, and once credentials exist
 * they poll the same sync until the new token is accepted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Properties;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.SignIn.OAuth;
using Common.Settings;
using System.Linq;
using System.Text.RegularExpressions;

namespace CameraCompanion.SignIn.Private
{
    internal class InitializeSignInService : IInitializeSignInService
    {
        /// <summary>
        /// Stored tokens shorter than this many characters are discarded as invalid without asking
        /// the server.
        /// </summary>
        private const int ValidOauthTokenLength = 32;
        /// <summary>
        /// Number of retries after the first failed verification. With the delays below, the wait
        /// is at most 0.1 + 4 × 1.0 = 4.1 seconds, plus the time taken by six verification calls.
        /// </summary>
        private const int ReplicationRetryCount = 5;

        /// <summary>
        /// Used before the first retry only; every later retry uses the long delay.
        /// </summary>
        private static readonly TimeSpan ShortReplicationDelay = TimeSpan.FromSeconds(0.1);
        private static readonly TimeSpan LongReplicationDelay = TimeSpan.FromSeconds(1.0);
        private readonly IOAuthService oAuthService;
        private readonly IClientCredentialsService clientCredentialsService;
        private readonly ISignInService signInService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        private readonly IAxisOAuthEndpointsService axisOAuthEndpointsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        /// <summary>
        /// Enables the information prompt; SignInIfNeededAsync clears it once the prompt path has
        /// run.
        /// </summary>
        private readonly IShowSolmeBexInformationSetting showSolmeBexInformationSetting;
        private readonly Uri callbackUrl = new Uri("https://www.vendor.example/");

        public InitializeSignInService(
            IOAuthService oAuthService,
            IClientCredentialsService clientCredentialsService,
            ISignInService signInService,
            ITokenCredentialsService tokenCredentialsService,
            ISiteService siteService,
            IViewService viewService,
            IAxisOAuthEndpointsService axisOAuthEndpointsService,
            IInternetSiteSyncService internetSiteSyncService,
            IShowSolmeBexInformationSetting showSolmeBexInformationSetting)
        {
            this.oAuthService = oAuthService;
            this.clientCredentialsService = clientCredentialsService;
            this.signInService = signInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.siteService = siteService;
            this.viewService = viewService;
            this.axisOAuthEndpointsService = axisOAuthEndpointsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.showSolmeBexInformationSetting = showSolmeBexInformationSetting;
        }

        public async Task SignInIfNeededAsync(IViewModelBase owner)
        {
            Parameter.RequiresNotNull(owner);

            // Every await resumes on the captured context because later steps show windows and
            // message boxes. AxisWebException failures during sign-in are logged rather than
            // thrown, so the method can return with or without credentials.
            var isSignInRequired = await IsSignInRequiredAsync().ConfigureAwait(true);
            if (isSignInRequired)
            {
                Log.Info("Try sign in");

                await TrySignInAsync(owner).ConfigureAwait(true);
                if (tokenCredentialsService.HasCredentials)
                {
                    // The token was just issued, so the site-list sync may still reject it; wait
                    // until it is accepted or the retries run out.
                    await WaitForOauthTokenReplicationAsync().ConfigureAwait(true);
                }
            }

            else if (!tokenCredentialsService.HasCredentials && showSolmeBexInformationSetting.Value)
            {
                Log.Info("Show sign in information");

                await ShowInformationTrySignInAsync(owner).ConfigureAwait(true);

                // Cleared whatever the outcome, including when the server was unreachable and no
                // prompt appeared, so the prompt is not offered again.
                showSolmeBexInformationSetting.Value = false;

                if (tokenCredentialsService.HasCredentials)
                {
                    await WaitForOauthTokenReplicationAsync().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Without credentials, sign-in is required only when there are no sites or every site is
        /// an internet site. For example, one local site plus one internet site makes All false, so
        /// false is returned. With credentials, a token shorter than 32 characters or one the probe
        /// rejects is removed, and true is returned.
        /// </summary>
        private async Task<bool> IsSignInRequiredAsync()
        {
            if (!tokenCredentialsService.HasCredentials)
            {
                return !siteService.Sites.Any() || siteService.Sites.All(s => s.IsInternetSite);
            }

            if (tokenCredentialsService.GetCredentials().Token.Length < ValidOauthTokenLength)
            {
                Log.Info("Token credentials not valid, ask for new credentials");

                tokenCredentialsService.RemoveCredentials();

                return true;
            }

            // This is a server round trip; only an explicit invalid-credentials reply counts as
            // failure.
            if (!await VerifyTokenCredentialsAsync().ConfigureAwait(true))
            {
                Log.Info("Token credentials not valid, ask for new credentials");

                tokenCredentialsService.RemoveCredentials();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks once immediately, then retries up to five times, so at most six verification
        /// calls are made. Running out of retries is only logged; the caller continues with the
        /// credentials as stored.
        /// </summary>
        private async Task WaitForOauthTokenReplicationAsync()
        {
            if (await VerifyTokenCredentialsAsync().ConfigureAwait(true))
            {
                return;
            }

            for (var i = 0; i < ReplicationRetryCount; i++)
            {
                // The first retry waits 0.1 s; retries two to five wait 1.0 s each.
                var replicationDelay = i == 0 ? ShortReplicationDelay : LongReplicationDelay;

                Log.Info("Could not verify token credentials, probably not replicated yet. Retrying in {0}", replicationDelay);

                await Task.Delay(replicationDelay).ConfigureAwait(true);

                if (await VerifyTokenCredentialsAsync().ConfigureAwait(true))
                {
                    return;
                }
            }

            Log.Error("Could not verify token credentials, probably an issue with replication");
        }

        /// <summary>
        /// Uses a site-list synchronization to probe the stored token. Only
        /// InvalidCredentialsWebException yields false; any other AxisWebException yields true, so
        /// a network or server failure does not discard credentials. Exceptions of other types
        /// propagate to the caller.
        /// </summary>
        private async Task<bool> VerifyTokenCredentialsAsync()
        {
            try
            {
                Log.Info("Verifying token credentials");

                await internetSiteSyncService.SynchronizeSiteListAsync(CancellationToken.None).ConfigureAwait(true);
            }
            catch (InvalidCredentialsWebException e)
            {
                Log.Debug("The token credentials are invalid: {0}", e);
                return false;
            }
            catch (AxisWebException e)
            {
                Log.Warn("An error occurred with the request to SolmeBex. {0}", e);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Checks that the server is reachable before prompting, and returns without showing
        /// anything if it is not. On Yes it opens the modal sign-in dialog; the dialog's boolean
        /// result is not read, because the caller checks HasCredentials instead.
        /// </summary>
        private async Task ShowInformationTrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync().ConfigureAwait(true))
            {
                return;
            }

            var result = ShowSolmeBexInformation(owner);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    signInService.SignIn(owner);
                }
                catch (AxisWebException e)
                {
                    Log.Warn("Could not sign in: {0}", e);
                }
            }
        }

        /// <summary>
        /// Opens the sign-in window through SignInAsync and awaits it. AxisWebException from the
        /// server check or from the window is logged and swallowed.
        /// </summary>
        private async Task TrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync().ConfigureAwait(true))
            {
                return;
            }

            try
            {
                await signInService.SignInAsync(owner).ConfigureAwait(true);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);
            }
        }

        /// <summary>
        /// Reachability check: it requests temporary credentials and discards them, returning true
        /// on success and false on AxisWebException. Errors of other types propagate.
        /// </summary>
        private async Task<bool> TryContactOauthServerAsync()
        {
            try
            {
                var axisOAuthUrl = await axisOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(CancellationToken.None).ConfigureAwait(true);

                var clientCredentials = clientCredentialsService.GetClientCredentials();
                await oAuthService.AcquireTemporaryCredentialsAsync(axisOAuthUrl, clientCredentials, callbackUrl, CancellationToken.None).ConfigureAwait(true);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                return false;
            }

            return true;
        }

        private MessageBoxResult ShowSolmeBexInformation(IViewModelBase owner)
        {
            // Regex.Unescape turns escape sequences stored in the resource text, such as \n, into
            // the real characters before display.
            var infoText = Regex.Unescape(Resources.SignInService_SolmeBexInformationMessage);

            // Returns Yes or No from the YesNo box; the caller acts only on Yes.
            return viewService.ShowMessageBox(
                owner,
                infoText,
                Resources.SignInService_SolmeBexInformationTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Information);
        }
    }
}
