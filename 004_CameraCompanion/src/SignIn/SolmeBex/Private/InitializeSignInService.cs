/*
 * Decides whether the user must sign in to the SolmeBex account, runs the matching sign-in flow,
 * and then starts a background download of internet-site cameras. SignInIfNeededAsync first checks
 * the stored token through IsSignInRequiredAsync, which may remove it. If sign-in is required it
 * opens the sign-in window. Otherwise, when no token is stored, it may show a one-time information
 * prompt that leads to the sign-in dialog. Both flows first probe the OAuth server with a
 * temporary-credentials request and return quietly if that fails. A token is verified by
 * synchronizing the internet site list, so every check also refreshes the sites, and a newly
 * obtained token is checked again with retries.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Properties;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.SignIn.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using Axis.Core.Contracts;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    internal class InitializeSignInService : IInitializeSignInService
    {
        /// <summary>
        /// A stored token shorter than this many characters is removed as invalid without
        /// contacting the server; a token of 32 characters or more goes on to the server check.
        /// </summary>
        private const int ValidOauthTokenLength = 32;
        /// <summary>
        /// Number of retries after the first failed verification. With the delays below, a token
        /// that never verifies is checked 6 times, with about 4.1 seconds of waiting in all (0.1 +
        /// 4 × 1).
        /// </summary>
        private const int ReplicationRetryCount = 5;
        private static readonly TimeSpan ShortReplicationDelay = TimeSpan.FromSeconds(0.1);
        private static readonly TimeSpan LongReplicationDelay = TimeSpan.FromSeconds(1);

        private readonly IOAuthService oAuthService;
        private readonly IClientCredentialsService clientCredentialsService;
        private readonly ISignInService signInService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        private readonly IAxisOAuthEndpointsService axisOAuthEndpointsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly IShowSolmeBexInformationSetting showSolmeBexInformationSetting;
        private readonly IInternetCameraDownloadService internetCameraDownloadService;
        /// <summary>
        /// Callback address sent with the temporary-credentials request in
        /// TryContactOauthServerAsync.
        /// </summary>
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
            IShowSolmeBexInformationSetting showSolmeBexInformationSetting,
            IInternetCameraDownloadService internetCameraDownloadService)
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
            this.internetCameraDownloadService = internetCameraDownloadService;
        }

        /// <summary>
        /// Owner hosts any dialog or window that is shown and must not be null. Both branches wait
        /// for replication only when credentials exist afterwards. The camera download starts in
        /// every case, even when sign-in was skipped or failed.
        /// </summary>
        public async Task SignInIfNeededAsync(IViewModelBase owner)
        {
            Parameter.RequiresNotNull(owner);

            if (await IsSignInRequiredAsync())
            {
                Log.Info("Try sign in");

                await TrySignInAsync(owner);

                // The sign-in view model stores credentials only after a successful token
                // exchange, so HasCredentials tells whether sign-in worked.
                if (tokenCredentialsService.HasCredentials)
                {
                    await WaitForOauthTokenReplicationAsync();
                }
            }
            else if (!tokenCredentialsService.HasCredentials && showSolmeBexInformationSetting.Value)
            {
                // This branch is reached without a stored token only when IsSignInRequiredAsync
                // found at least one site that is not an internet site. The prompt appears only
                // while the setting is true.
                Log.Info("Show sign in information");

                await ShowInformationTrySignInAsync(owner);

                // The setting is cleared after the first showing, whatever the user answered and
                // whether or not sign-in worked, so the prompt appears at most once until the
                // setting is set again.
                showSolmeBexInformationSetting.Value = false;

                if (tokenCredentialsService.HasCredentials)
                {
                    await WaitForOauthTokenReplicationAsync();
                }
            }

            // The site list is in step with the account now (the token check synchronizes it): the
            // internet sites' cameras are fetched for the add-cameras page in the background.
            internetCameraDownloadService.DownloadAsync().FailOnFaulted();
        }

        /// <summary>
        /// Returns true when the user should be asked to sign in. Without a stored token, sign-in
        /// is needed when there are no sites or only internet sites. With a token, one that is too
        /// short or that the server rejects is removed and sign-in is required. A token that
        /// passes, or that cannot be checked because of a non-credential web error, keeps the user
        /// signed in.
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

            // Verification synchronizes the site list, so a valid token also refreshes the sites
            // here.
            if (!await VerifyTokenCredentialsAsync())
            {
                Log.Info("Token credentials not valid, ask for new credentials");

                tokenCredentialsService.RemoveCredentials();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks a newly stored token again until the server accepts it. The first check runs at
        /// once; then come waits of 0.1 s and then 1 s before each of the remaining four tries, and
        /// the first success returns. If all retries fail, only an error is logged and the token
        /// stays stored.
        /// </summary>
        private async Task WaitForOauthTokenReplicationAsync()
        {
            if (await VerifyTokenCredentialsAsync())
            {
                return;
            }

            for (int i = 0; i < ReplicationRetryCount; i++)
            {
                TimeSpan delay = i == 0 ? ShortReplicationDelay : LongReplicationDelay;

                Log.Info("Could not verify token credentials, probably not replicated yet. " +
                         "Retrying in {0}",
                    delay);

                await Task.Delay(delay);

                if (await VerifyTokenCredentialsAsync())
                {
                    return;
                }
            }

            Log.Error("Could not verify token credentials, probably an issue with replication");

        }

        /// <summary>
        /// Only InvalidCredentialsWebException counts as a rejected token. Any other
        /// AxisWebException is logged and treated as valid, so a network problem never removes the
        /// credentials or forces sign-in. Exceptions of other types propagate to the caller.
        /// </summary>
        private async Task<bool> VerifyTokenCredentialsAsync()
        {
            try
            {
                Log.Info("Verifying token credentials");

                await internetSiteSyncService.SynchronizeSiteListAsync();
            }
            catch (InvalidCredentialsWebException e)
            {
                Log.Debug("The token credentials are invalid: {0}", e);

                return false;
            }
            catch (AxisWebException e)
            {
                Log.Warn("An error occurred with the request to SolmeBex. {0}", e);
            }

            return true;
        }

        /// <summary>
        /// Information flow: the server is probed first so that no prompt appears when it cannot be
        /// reached. The sign-in dialog opens only when the user answers Yes. The dialog's result is
        /// ignored, and the caller checks HasCredentials instead.
        /// </summary>
        private async Task ShowInformationTrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync())
            {
                return;
            }

            if (ShowSolmeBexInformation(owner) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                signInService.SignIn(owner);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not sign in: {0}", e);
            }
        }

        /// <summary>
        /// Forced flow: after a successful probe it opens the sign-in window without a prompt and
        /// awaits the returned task. Web errors are logged and swallowed.
        /// </summary>
        private async Task TrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync())
            {
                return;
            }

            try
            {
                await signInService.SignInAsync(owner);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);
            }
        }

        /// <summary>
        /// Reachability probe: it requests temporary credentials and discards them, because the
        /// sign-in view model requests its own. Any AxisWebException returns false, and both
        /// sign-in flows then return without showing anything.
        /// </summary>
        private async Task<bool> TryContactOauthServerAsync()
        {
            try
            {
                await oAuthService.AcquireTemporaryCredentialsAsync(
                    await axisOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(),
                    clientCredentialsService.GetClientCredentials(),
                    callbackUrl);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Regex.Unescape turns escape sequences in the resource text, such as \n, into the actual
        /// characters before display. The result tells whether the user chose Yes.
        /// </summary>
        private MessageBoxResult ShowSolmeBexInformation(IViewModelBase owner)
        {
            return viewService.ShowMessageBox(
                owner,
                Regex.Unescape(Resources.SignInService_SolmeBexInformationMessage),
                Resources.SignInService_SolmeBexInformationTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Information);
        }
    }
}
