/*
 * Declares the single-instance site service: the current site and the site list with change
 * events, Sra support checks, adding sites, async removal and rename, name suggestions and a
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Sites {
    [SingleInstance]
    public interface ISiteService {
        event EventHandler<EventArgs> CurrentSiteChanged;
        event EventHandler<EventArgs> SiteListChanged;
        Site CurrentSite { get; set; }
        bool IsSraSupportedOnTheCurrentSite { get; }
        bool IsSraSupportedOnNewSite { get; }
        IEnumerable<Site> Sites { get; }
        Site AddNewSite(string siteName);
        /// <summary>
        /// Adds a site tied to an internet id; the version is optional and null by default.
        /// </summary>
        Site AddNewSite(string siteName, string internetId, long? internetVersion = null);
        Site AddNewCurrentSite(string siteName);
        Task<bool> RemoveSiteAsync(string id);
        Task RenameSiteAsync(string newSiteName);
        string SuggestNewSiteName(string name = null);
        void RefreshSites();
    }
}
