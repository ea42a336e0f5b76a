/*
 * Deletes a site after the user confirms it, removing it from the Internet service first when it
 * is an Internet site and only then from the local site list. DeleteSiteAsync looks the site up,
 * asks for confirmation, runs the Internet removal and finally the local removal, stopping with
 * false at the first step that declines or fails. The Internet step makes sure runtime token
 * credentials exist before it starts, signing in again if they are missing. It then runs the
 * remote fetch and delete under a progress dialog, and it decides success by whether those
 * credentials still exist afterwards.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.Web;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;
using CameraCompanion.SignIn.SolmeBex;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.LogIn.Private
{
    internal class DeleteSiteService : IDeleteSiteService
    {
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISignInService signInService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IProgressService progressService;

        public DeleteSiteService(ISiteService siteService,
                                 IViewService viewService,
                                 ITokenCredentialsService tokenCredentialsService,
                                 ISignInService signInService,
                                 IInternetSiteService internetSiteService,
                                 IProgressService progressService)
        {
            this.siteService = siteService;
            this.viewService = viewService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.signInService = signInService;
            this.internetSiteService = internetSiteService;
            this.progressService = progressService;
        }

        /// <summary>
        /// Returns true only when the site was found, the user chose Yes, any Internet removal
        /// succeeded and the local removal succeeded; a false from any step leaves the local site
        /// in place.
        /// </summary>
        public async Task<bool> DeleteSiteAsync(Guid id, IViewModelBase host)
        {
            Log.Info("ControlEvent - Execute delete site id: {0}", id);

            var siteToDelete = siteService.Sites.FirstOrDefault(site => site.Id == id);

            if (siteToDelete == null)
            {
                Log.Error("Site {0} could not be found, unable to delete.", id);
                return false;
            }

            // The default button is No, and any result other than Yes, such as closing the box,
            // cancels the deletion.
            var result = viewService.ShowMessageBox(host,
                                                    Resources.RemoveSite_Confirmation.FormatUI(siteToDelete.Name),
                                                    Resources.RemoveSite_Title,
                                                    System.Windows.MessageBoxButton.YesNo,
                                                    System.Windows.MessageBoxImage.Information,
                                                    System.Windows.MessageBoxResult.No);

            if (result != System.Windows.MessageBoxResult.Yes)
            {
                return false;
            }

            if (siteToDelete.IsInternetSite)
            {
                if (!await RemoveInternetSiteAsync(siteToDelete, host))
                {
                    return false;
                }
            }

            // Local removal runs only after the remote copy is gone, so a failed Internet removal
            // never leaves a site that exists remotely but not locally.
            return await RemoveSiteAsync(siteToDelete);
        }

        private async Task<bool> RemoveInternetSiteAsync(Site siteToDelete, IViewModelBase host)
        {
            // Without runtime credentials the remote calls cannot be made, so a sign-in is forced;
            // if it fails or is declined, nothing is deleted.
            if (!tokenCredentialsService.HasRuntimeCredentials)
            {
                // Trigger refresh of tokens if there are no runtime tokens
                if (!signInService.SignIn(host, true, true))
                {
                    return false;
                }
            }

            try
            {
                // The call to TryRemoveInternetSiteAsync starts the remote work as soon as the
                // argument is evaluated, before the dialog is shown; the dialog is given the
                // running task to wait on.
                await progressService.ShowProgressDialogAsync(host,
                                                              TryRemoveInternetSiteAsync(siteToDelete, CancellationToken.None),
                                                              Resources.RemoveSite_Title,
                                                              Resources.RemoveSite_Progress.FormatUI(siteToDelete.Name),
                                                              Resources.RemoveSite_Failed.FormatUI(siteToDelete.Name));
            }
            catch (AxisWebException ex)
            {
                Log.Warn($"Failed to delete site. Error {ex}");
                Log.Warn("Removing credentials since unable to delete, possibly mismatched credentials");
                // Clearing the credentials makes the return below false, so a web error always
                // fails the deletion.
                tokenCredentialsService.RemoveRuntimeCredentials();
            }

            // Fail the deletion if there are still no runtime tokens
            return tokenCredentialsService.HasRuntimeCredentials;
        }

        /// <summary>
        /// Fetches the current remote copy first and stamps its Version onto the local site, so the
        /// remove request is sent with the up-to-date version.
        /// </summary>
        private async Task TryRemoveInternetSiteAsync(Site siteToDelete, CancellationToken ct)
        {
            var internetSite = await internetSiteService.GetSiteAsync(siteToDelete, tokenCredentialsService.GetRuntimeCredentials(), ct);

            siteToDelete.InternetVersion = internetSite.Version;
            await internetSiteService.RemoveSiteAsync(siteToDelete, tokenCredentialsService.GetRuntimeCredentials(), ct);
        }

        /// <summary>
        /// Removes the site from the local list by its id in string form, logging an error when the
        /// site service reports failure.
        /// </summary>
        private async Task<bool> RemoveSiteAsync(Site site)
        {
            if (await siteService.RemoveSiteAsync(site.Id.ToString()))
            {
                return true;
            }

            Log.Error("Failed to delete site {0}", site.Id);
            return false;
        }
    }
}
