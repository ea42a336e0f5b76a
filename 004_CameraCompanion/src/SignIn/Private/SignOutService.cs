/*
 * Signs the user out in a fixed order: it cancels internet camera downloads, removes the stored
 * token credentials, starts clearing the certificate cache, and removes every internet site from
 * the site list. Only after that does it show the sign-in page. Callers supply the page navigation
 * through a settable action, and because the class is marked single instance that setting applies
 * to every place the service is used.
 */
using AssemblyResources = CameraCompanion.Properties.Resources;
using System;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using Axis.Core.DependencyInjection;
using CameraCompanion.SignIn.OAuth;
using Common;
using Common.Account;
using Axis.UI.Wpf.Resources.Strings;
using System.Linq;

namespace CameraCompanion.SignIn.Private
{
    [SingleInstance]
    internal class SignOutService: ISignOutService
    {
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetCameraDownloadService internetCameraDownloadService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICertificateDataService certificateDataService;

        public SignOutService(
            ISiteListSettingService siteListSettingService,
            IInternetCameraDownloadService internetCameraDownloadService,
            ITokenCredentialsService tokenCredentialsService,
            ICertificateDataService certificateDataService)
        {
            this.siteListSettingService = siteListSettingService;
            this.internetCameraDownloadService = internetCameraDownloadService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.certificateDataService = certificateDataService;
        }
        
        /// <summary>
        /// This must be assigned before SignOut is called, because it is invoked without a null
        /// check.
        /// </summary>
        public Action ShowSignInPageAction { get; set; }
        public Func<bool> IsInWizard { get; set; }


        public void SignOut()
        {
            internetCameraDownloadService.Cancel();

            tokenCredentialsService.RemoveCredentials();

            // The returned task is not awaited, so site removal and navigation can go ahead while
            // the cache is still being cleared.
            certificateDataService.ClearCertificateCacheAsync();
            
            RemoveInternetSites();

            ShowSignInPageAction();
        }

        private void RemoveInternetSites()
        {
            // Only sites flagged as internet sites are removed, and the remaining sites stay in
            // the list.
            siteListSettingService.RemoveSites(siteListSettingService.Sites.Where(site => site.IsInternetSite).Select(site => site.Id));
        }
    }
}
