using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Web;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The sites of this computer (the site list setting); an internet site also lives in the site
    /// web service, which a rename reaches first. An internet site is taken out of the web service
    /// by its caller (DeleteSiteService) before it is removed here.
    /// </summary>
    [SingleInstance]
    internal class SiteService : ISiteService
    {
        private readonly ISiteNameHelper siteNameHelper;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetSiteService internetSiteService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly ISecureRemoteAccessDiscontinuedSetting secureRemoteAccessDiscontinued;
        private readonly string defaultSiteName;

        public SiteService(IDefaultSiteName defaultSiteName, ISiteNameHelper siteNameHelper, ISiteListSettingService siteListSettingService,
            IInternetSiteService internetSiteService, ITokenCredentialsService tokenCredentialsService, ICameraListSettingService cameraListSettingService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService, ICertificateListSettingsService certificateListSettingsService,
            ISecureRemoteAccessDiscontinuedSetting secureRemoteAccessDiscontinued)
        {
            this.defaultSiteName = defaultSiteName.Value;
            this.siteNameHelper = siteNameHelper;
            this.siteListSettingService = siteListSettingService;
            this.internetSiteService = internetSiteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.cameraListSettingService = cameraListSettingService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.certificateListSettingsService = certificateListSettingsService;
            this.secureRemoteAccessDiscontinued = secureRemoteAccessDiscontinued;
        }

        public event EventHandler<EventArgs> CurrentSiteChanged;

        public event EventHandler<EventArgs> SiteListChanged;

        public Site CurrentSite
        {
            get => this.siteListSettingService.CurrentSite;
            set
            {
                // Only a site of the list can become current; null clears the current site.
                if (value != null && Sites.All(site => site.Id != value.Id))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "The site with name {0} and id {1} is not in the site list and cannot be the current site.", value.Name, value.Id));
                }

                if (value == null || this.siteListSettingService.CurrentSite?.Id != value.Id)
                {
                    this.siteListSettingService.CurrentSite = value;
                    CurrentSiteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IEnumerable<Site> Sites => this.siteListSettingService.Sites;

        // Secure remote access is offered only until its discontinuation date.
        public bool IsSraSupportedOnTheCurrentSite => CurrentSite != null && IsSraSupportedOnNewSite;

        public bool IsSraSupportedOnNewSite => DateTime.Now < this.secureRemoteAccessDiscontinued.ValueAsDateTime;

        public Site AddNewSite(string siteName) => AddNewSite(siteName, null);

        public Site AddNewSite(string siteName, string internetId, long? internetVersion = null)
        {
            var site = new Site(siteName, Guid.NewGuid(), internetId, internetVersion);
            this.siteListSettingService.AddNewSite(site);
            return site;
        }

        public Site AddNewCurrentSite(string siteName)
        {
            var site = AddNewSite(siteName);
            CurrentSite = site;
            return site;
        }

        /// <summary>
        /// Takes the site's local id or its web service id.
        /// </summary>
        public Task<bool> RemoveSiteAsync(string id) => Task.FromResult(this.siteListSettingService.RemoveSite(id));

        /// <summary>
        /// Renames the current site. An internet site keeps its name when the web service cannot
        /// be reached, refuses the account or has another site of that name.
        /// </summary>
        public async Task RenameSiteAsync(string newSiteName)
        {
            var site = CurrentSite;
            if (site.IsInternetSite)
            {
                if (!this.tokenCredentialsService.HasCredentials)
                {
                    Log.Warn("Site {0} not renamed: not signed in.", site);
                    return;
                }

                try
                {
                    var version = await this.internetSiteService.ReplaceSiteAsync(new Site(newSiteName, site.Id, site.InternetId, site.InternetVersion),
                        this.cameraListSettingService.Cameras, this.nonCameraDeviceSettingService.GetDevices(), this.certificateListSettingsService.GetCertificates(),
                        this.tokenCredentialsService.GetCredentials(), CancellationToken.None);
                    this.siteListSettingService.SetInternetSiteInfo(site.Id, site.InternetId, version);
                }
                catch (AxisWebException e)
                {
                    Log.Warn("Site {0} not renamed in the site web service: {1}", site, e);
                    return;
                }
            }

            this.siteListSettingService.RenameSite(site.Id, newSiteName);
        }

        public string SuggestNewSiteName(string name = null)
        {
            return this.siteNameHelper.SuggestNewName(string.IsNullOrWhiteSpace(name) ? this.defaultSiteName : name, Sites.Select(s => s.Name));
        }

        /// <summary>
        /// Tells the listeners that the list changed; the list itself is read from the setting.
        /// </summary>
        public void RefreshSites() => SiteListChanged?.Invoke(this, EventArgs.Empty);
    }
}
