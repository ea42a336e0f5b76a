/*
 * Signs the user in when no session exists, then reloads the site list from the folders service.
 * The sign-in dialog is shown only when the session id is empty, and the id is checked again
 * afterwards to decide success. On success the in-memory sites are replaced with one site per
 * folder, unless the folder request comes back empty, in which case the existing sites stay as
 * they are.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.NorraRia.Folders;
using CameraCompanion.Sites;
using CameraCompanion.Wrappers.Connect.Folders;

namespace CameraCompanion.SignIn.OpenId.Private
{
    internal class NorraRiaSignInService : INorraRiaSignInService
    {
        private readonly IOpenIdSignInService openIdSignInService;
        private readonly IOpenIdSessionService openIdSessionService;
        private readonly IFoldersClientWrapper foldersClientWrapper;
        private readonly ISiteService siteService;
        private readonly IConnectSiteListSettingService connectSiteListSettingService;

        public NorraRiaSignInService(IOpenIdSignInService openIdSignInService,
                                        IOpenIdSessionService openIdSessionService,
                                        IFoldersClientWrapper foldersClientWrapper,
                                        ISiteService siteService,
                                        IConnectSiteListSettingService connectSiteListSettingService)
        {
            this.openIdSignInService = openIdSignInService;
            this.openIdSessionService = openIdSessionService;
            this.foldersClientWrapper = foldersClientWrapper;
            this.siteService = siteService;
            this.connectSiteListSettingService = connectSiteListSettingService;
        }

        public async Task<bool> SignInIfNeededAsync(IViewModelBase owner)
        {
            owner.RequiresNotNull();

            if (string.IsNullOrEmpty(openIdSessionService.GetSessionId()))
            {
                await openIdSignInService.SignInAsync(owner);
            }

            // Success is read from the session store rather than from the dialog, so closing the
            // dialog without a stored session yields false.
            var isSignedIn = !string.IsNullOrEmpty(openIdSessionService.GetSessionId());

            if (isSignedIn)
            {
                await FillSiteServiceAsync();
            }

            return isSignedIn;
        }

        private async Task FillSiteServiceAsync()
        {
            var folders = await foldersClientWrapper.GetAllFoldersAsync(CancellationToken.None);
            // Returning before ClearSitesFromMemory keeps the previously loaded sites when no
            // folders come back.
            if (folders.IsEmpty())
            {
                return;
            }

            connectSiteListSettingService.ClearSitesFromMemory();
            AddFoldersToSiteList(folders);
        }

        private void AddFoldersToSiteList(IEnumerable<Folder> folders)
        {
            foreach (var folder in folders)
            {
                // Folders are added as a flat list in the order returned; any folder hierarchy is
                // not kept here.
                siteService.AddNewSite(folder.Name, folder.Id);
            }
        }
    }
}
