/*
 * Manages the site list and the current site, storing both in the site-list setting service and
 * keeping cloud folders in step for internet sites. Setting CurrentSite checks that the site is in
 * the list and raises CurrentSiteChanged only on a real change. Removing an internet site removes
 * its devices first, then its folder, and only then the list entry. Renaming an internet site
 * updates the folder before the local name. In this class SiteListChanged is raised only by
 * RefreshSites.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.NorraRia.Devices;
using Axis.Core.Logging;
using CameraCompanion.Settings;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Wrappers.Connect.Folders;

namespace CameraCompanion.Sites.Private.NorraRia
{
    [SingleInstance]
    internal class ConnectSiteService : ISiteService
    {
        private readonly ISiteNameHelper siteNameHelper;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IFoldersClientWrapper foldersClientWrapper;
        private readonly INorraRiaDeviceRemover norraRiaDeviceRemover;
        /// <summary>
        /// Read once in the constructor; SuggestNewSiteName uses this copy as its fallback name.
        /// </summary>
        private readonly string defaultSiteName;
        private readonly ISecureRemoteAccessDiscontinuedSetting secureRemoteAccessDiscontinued;

        public ConnectSiteService(IDefaultSiteName defaultSiteName, ISiteNameHelper siteNameHelper, ISiteListSettingService siteListSettingService, IFoldersClientWrapper foldersClientWrapper, INorraRiaDeviceRemover norraRiaDeviceRemover, ISecureRemoteAccessDiscontinuedSetting secureRemoteAccessDiscontinued)
        {
            this.secureRemoteAccessDiscontinued = secureRemoteAccessDiscontinued;
            this.defaultSiteName = defaultSiteName.Value;
            this.siteNameHelper = siteNameHelper;
            this.siteListSettingService = siteListSettingService;
            this.foldersClientWrapper = foldersClientWrapper;
            this.norraRiaDeviceRemover = norraRiaDeviceRemover;
        }

        public event EventHandler<EventArgs> CurrentSiteChanged;

        public event EventHandler<EventArgs> SiteListChanged;

        public Site CurrentSite
        {
            get
            {
                return this.siteListSettingService.CurrentSite;
            }

            set
            {
                // Membership is matched by Id, so a different Site instance with a listed Id
                // passes; null is allowed and clears the current site.
                if (value != null && !Sites.Any(site => site.Id.Equals(value.Id)))
                {
                    const string message = "The site with name {0} and id {1} has not been added to the site service and therefore it cannot be set as the current site.";
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, message, value.Name, value.Id));
                }
                
                // Setting null always stores it and raises the event, even if nothing was current.
                // Setting a site whose Id equals the current one changes nothing: for current site
                // A with Id 1, assigning a renamed copy with Id 1 neither replaces the stored
                // instance nor notifies.
                if (value == null || this.siteListSettingService.CurrentSite == null || this.siteListSettingService.CurrentSite.Id != value.Id) 
                {
                    this.siteListSettingService.CurrentSite = value;
                    OnCurrentSiteChanged(EventArgs.Empty);
                }
            }
        }

        public IEnumerable<Site> Sites => this.siteListSettingService.Sites;

        // Secure remote access is offered only until its discontinuation date.
        public bool IsSraSupportedOnTheCurrentSite => CurrentSite != null && IsSraSupportedOnNewSite;

        /// <summary>
        /// Compares local time with the setting's date; because the test is strictly less-than,
        /// support ends exactly at that instant.
        /// </summary>
        public bool IsSraSupportedOnNewSite => DateTime.Now < this.secureRemoteAccessDiscontinued.ValueAsDateTime;

        public Site AddNewSite(string siteName)
        {
            // Creates a site with no internet id or version.
            return AddNewSite(siteName, null);
        }

        public Site AddNewSite(string siteName, string internetId, long? internetVersion = null)
        {
            // Each call gets a fresh Guid, so two sites with the same name stay distinct; names
            // are not checked for duplicates here.
            Site newSite = new Site(siteName, Guid.NewGuid(), internetId, internetVersion);
            siteListSettingService.AddNewSite(newSite);
            return newSite;
        }

        /// <summary>
        /// Creates the site and then makes it the current site
        /// </summary>
        public Site AddNewCurrentSite(string siteName)
        {
            var site = AddNewSite(siteName);
            // Goes through the CurrentSite setter, which accepts the site because it was just
            // added, and raises CurrentSiteChanged because its new Guid differs from any current
            // Id.
            CurrentSite = site;
            return site;
        }

        public async Task<bool> RemoveSiteAsync(string id)
        {
            // A site that only exists on this computer has no cloud folder: only the list entry goes.
            if (Sites.Any(site => !site.IsInternetSite && site.Id.ToString() == id))
            {
                return this.siteListSettingService.RemoveSite(id);
            }

            // Device removal comes first; if it fails, false is returned before the folder or the
            // list is touched, so the site stays listed. For internet sites the same id string is
            // then used as the folder id.
            if (!await this.norraRiaDeviceRemover.RemoveAllDevicesInSiteAsync(id, CancellationToken.None))
            {
                return false;
            }
                
            // If the folder cannot be deleted after its devices were removed, the list entry stays
            // and false is returned; the result of the list removal below is not used.
            var removeSucceeded = await this.foldersClientWrapper.RemoveFolderAsync(id, CancellationToken.None);
            if (removeSucceeded)
            {
                this.siteListSettingService.RemoveSite(id);
            }
            return removeSucceeded;
        }

        public string SuggestNewSiteName(string name = null)
        {
            // Null, empty or whitespace input falls back to the default name; for " " the helper
            // gets the default name and all current site names to pick from.
            string desiredName = string.IsNullOrWhiteSpace(name) ? defaultSiteName : name;

            return siteNameHelper.SuggestNewName(desiredName, Sites.Select(s => s.Name));
        }

        public async Task RenameSiteAsync(string newSiteName)
        {
            // Acts on CurrentSite, so it throws if no site is current. The local name changes only
            // when the cloud update succeeds; a site without a cloud folder is renamed locally.
            if (!this.CurrentSite.IsInternetSite)
            {
                this.siteListSettingService.RenameSite(this.CurrentSite.Id, newSiteName);
                return;
            }

            // The wrapper returns null when the response carries an error, which is the failure
            // case tested below.
            var updatedFolder = await this.foldersClientWrapper.UpdateFolderAsync(this.CurrentSite.InternetId, newSiteName, null, CancellationToken.None);
            if (updatedFolder != null)
            {
                this.siteListSettingService.RenameSite(this.CurrentSite.Id, newSiteName);
            }
            else
            {
                Log.Warn("Site not renamed, FolderService returned null.");
            }
        }

        public void RefreshSites()
        {
            // Only raises SiteListChanged; no data is reloaded here.
            OnListOfSitesChanged(EventArgs.Empty);
        }

        protected virtual void OnListOfSitesChanged(EventArgs e)
        {
            RaiseEvent(SiteListChanged, e);
        }

        protected virtual void OnCurrentSiteChanged(EventArgs e)
        {
            RaiseEvent(CurrentSiteChanged, e);
        }
        
        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            // With no subscribers the handler is null and nothing happens.
            handler?.Invoke(this, e);
        }
    }
}
