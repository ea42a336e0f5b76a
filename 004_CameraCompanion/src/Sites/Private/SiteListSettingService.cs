using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;
using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The site list kept in the application settings (SiteList), with the current site kept in
    /// CurrentSite; writing the current site switches the group the site settings are kept in.
    /// </summary>
    internal class SiteListSettingService : ISiteListSettingService
    {
        private readonly ISettingsGroupListSetting siteListSetting;
        private readonly ICurrentSettingsGroupSetting currentSiteSetting;
        private readonly object siteListLock = new object();
        private readonly List<Site> sites;
        private Site currentSite;

        public SiteListSettingService(ISettingsGroupListSetting siteListSetting, ICurrentSettingsGroupSetting currentSiteSetting)
        {
            this.siteListSetting = siteListSetting;
            this.currentSiteSetting = currentSiteSetting;
            this.sites = siteListSetting.Value.List.Select(group => new Site(group.Name, group.Id, group.InternetId, group.InternetVersion)).ToList();
            var storedCurrentId = currentSiteSetting.Value.Id;
            this.currentSite = this.sites.FirstOrDefault(site => site.Id == storedCurrentId);
        }

        public event EventHandler<EventArgs> SiteNameChanged;

        public Site CurrentSite
        {
            get => this.currentSite;
            set
            {
                this.currentSite = value;
                this.currentSiteSetting.Value = value == null ? new SettingsGroupSerializable() : ToGroup(value);
            }
        }

        public IEnumerable<Site> Sites
        {
            get
            {
                lock (this.siteListLock)
                {
                    return this.sites.ToList();
                }
            }
        }

        public void AddNewSite(Site newSite)
        {
            lock (this.siteListLock)
            {
                this.sites.Add(newSite);
                Save();
            }
        }

        public bool RemoveSite(string id)
        {
            return RemoveSites(new[] { id });
        }

        public bool RemoveSites(IEnumerable<string> siteIds)
        {
            lock (this.siteListLock)
            {
                // A site is matched by its cloud id or by its local id.
                if (this.sites.RemoveAll(site => siteIds.Contains(site.InternetId) || siteIds.Contains(site.Id.ToString())) == 0)
                {
                    return false;
                }

                Save();
            }

            if (CurrentSite != null && !Sites.Any(site => site.Id == CurrentSite.Id))
            {
                CurrentSite = Sites.FirstOrDefault();
            }

            return true;
        }

        public void RenameSite(Guid siteId, string newSiteName)
        {
            Log.Info("Renaming site {0}, New name: {1}", siteId, newSiteName);
            Replace(siteId, site => new Site(newSiteName, siteId, site.InternetId, site.InternetVersion));
            SiteNameChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetInternetSiteInfo(Guid id, string internetId, long? internetVersion)
        {
            Replace(id, site => new Site(site.Name, id, internetId, internetVersion));
        }

        private void Replace(Guid id, Func<Site, Site> change)
        {
            Site newSite;
            lock (this.siteListLock)
            {
                var index = this.sites.FindIndex(site => site.Id == id);
                if (index < 0)
                {
                    return;
                }

                newSite = change(this.sites[index]);
                this.sites[index] = newSite;
                Save();
            }

            if (CurrentSite != null && CurrentSite.Id == id)
            {
                CurrentSite = newSite;
            }
        }

        private void Save()
        {
            this.siteListSetting.Value = new SerializableList<SettingsGroupSerializable>(this.sites.Select(ToGroup));
        }

        private static SettingsGroupSerializable ToGroup(Site site)
        {
            return new SettingsGroupSerializable { Id = site.Id, Name = site.Name, InternetId = site.InternetId, InternetVersion = site.InternetVersion };
        }
    }
}
