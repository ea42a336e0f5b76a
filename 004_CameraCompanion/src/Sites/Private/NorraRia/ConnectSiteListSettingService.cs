using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Sites.Private.NorraRia
{
    /// <summary>
    /// Holds the in-memory site list as a single instance, so every consumer sees the same list and
    /// current site.
    /// </summary>
    [SingleInstance]
    internal class ConnectSiteListSettingService : IConnectSiteListSettingService
    {
        public event EventHandler<EventArgs> SiteNameChanged;

        private readonly object siteListLock = new object();
        private IList<Site> sites = new List<Site>();
        
        public Site CurrentSite { get; set; }

        public IEnumerable<Site> Sites
        {
            get
            {
                // The list is copied under the lock, so readers iterate a snapshot while
                // other threads may be changing the live list.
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
            }
        }

        public void RenameSite(Guid siteId, string newSiteName)
        {
            lock (this.siteListLock)
            {
                // Matches on the local Guid; removal matches on InternetId or the local Guid.
                var index = this.sites.ToList().FindIndex(s => siteId.Equals(s.Id));
                if (index > -1)
                {
                    var oldSite = this.sites[index];
                    // A new Site is built rather than mutating the old one, keeping the Id and
                    // internet fields and changing only the name.
                    var newSite = new Site(newSiteName, siteId, oldSite.InternetId, oldSite.InternetVersion);
                    Log.Info("Renaming site {0}, New name: {1}", oldSite, newSiteName);

                    this.sites[index] = newSite;
                    // Updates the current site only when one is set and it matches.
                    if (this.CurrentSite != null && this.CurrentSite.Id.Equals(newSite.Id))
                    {
                        this.CurrentSite = newSite;
                    }
                    // Raised inside the lock, so handlers run while it is held and may deadlock if
                    // they wait on another thread that touches the list.
                    OnSiteNameChanged(EventArgs.Empty);
                }
            }
        }

        public void ClearSitesFromMemory()
        {
            lock (this.siteListLock)
            {
                // Replaces the list instead of clearing it, so a reference handed out earlier by
                // Sites keeps the old entries. CurrentSite is not reset.
                this.sites = new List<Site>();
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
                Log.Info("Remove sites called for ids: {0}", string.Join(", ", siteIds));
                // A site is matched by its cloud id or by its local id (callers that only know the local site).
                if (this.sites.Any(site => siteIds.Contains(site.InternetId) || siteIds.Contains(site.Id.ToString())))
                {
                    // ToList copies the matches first, because removing items while enumerating
                    // the live list would throw.
                    foreach (var site in this.sites.Where(site => siteIds.Contains(site.InternetId) || siteIds.Contains(site.Id.ToString())).ToList())
                    {
                        this.sites.Remove(site);
                    }

                    // If we remove the current site then we need to set a new one
                    if (CurrentSite != null && !this.sites.Any(site => site.Id == CurrentSite.Id))
                    {
                        CurrentSite = this.sites.FirstOrDefault();
                    }

                    return true;
                }
            }

            // Also returned when siteIds is empty or matches nothing.
            return false;
        }

        public void SetInternetSiteInfo(Guid id, string internetId, long? internetVersion)
        {
            lock (this.siteListLock)
            {
                var index = this.sites.ToList().FindIndex(s => id.Equals(s.Id));
                if (index > -1)
                {
                    var site = new Site(this.sites[index].Name, id, internetId, internetVersion);
                    this.sites[index] = site;
                    if (this.CurrentSite != null && this.CurrentSite.Id.Equals(id))
                    {
                        this.CurrentSite = site;
                    }
                }
            }
        }

        protected virtual void OnSiteNameChanged(EventArgs e)
        {
            SiteNameChanged?.Invoke(this, e);
        }
    }
}
