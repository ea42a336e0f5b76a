/*
 * Signs the user out by stopping internet camera downloads, clearing the stored OAuth credentials
 * and removing every internet site from the saved site list. It then shows the sign-in page.
 * ShowSignInPageAction must be assigned before SignOut runs, because it is invoked without a null
 * check.
 */
using System.Linq;
using CameraCompanion.Sites;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System;
using CameraCompanion.Sites.InternetSites;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
	[SingleInstance]
	internal class SignOutService : ISignOutService
	{
		private readonly ISiteListSettingService siteListSettingService;
		private readonly IInternetCameraDownloadService internetCameraDownloadService;
		private readonly ITokenCredentialsService tokenCredentialsService;

		public SignOutService(ISiteListSettingService siteListSettingService,
			IInternetCameraDownloadService internetCameraDownloadService,
			ITokenCredentialsService tokenCredentialsService)
		{
			this.siteListSettingService = siteListSettingService;
			this.internetCameraDownloadService = internetCameraDownloadService;
			this.tokenCredentialsService = tokenCredentialsService;
		}

		public Action ShowSignInPageAction { get; set; }
		public Func<bool> IsInWizard { get; set; }

		#region Implementation of ISignOutService

		public void SignOut()
		{
			// Downloads are cancelled first, before the credentials and sites they may use are
			// removed.
			internetCameraDownloadService.Cancel();
			tokenCredentialsService.RemoveCredentials();
			RemoveInternetSites();
			ShowSignInPageAction();
		}

		private void RemoveInternetSites()
		{
			// Only internet sites are selected, and their ids are passed as strings, so all other
			// sites stay. The query is lazy and is enumerated inside RemoveSites.
			var internetSiteIds = siteListSettingService.Sites
				.Where(site => site.IsInternetSite)
				.Select(site => site.Id.ToString());

			siteListSettingService.RemoveSites(internetSiteIds);
		}

		#endregion
	}
}
