/*
 * Declares single-instance site settings: the current site, the site list, adding, removing by
 * string id, renaming and setting internet info by Guid id, and a SiteNameChanged event.
 */
using Axis.Core.DependencyInjection;
using System;
using System.Collections.Generic;

namespace CameraCompanion.Sites {
    [SingleInstance]
    public interface ISiteListSettingService {
        event EventHandler<EventArgs> SiteNameChanged;
        Site CurrentSite { get; set; }
        IEnumerable<Site> Sites { get; }
        void AddNewSite(Site newSite);
        bool RemoveSite(string id);
        bool RemoveSites(IEnumerable<string> siteIds);
        void RenameSite(Guid siteId, string newSiteName);
        void SetInternetSiteInfo(Guid id, string internetId, long? internetVersion);
    }
}
