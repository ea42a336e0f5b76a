/*
 * Declares a single-instance store of stored internet sites: list them, store one, remove several
 * or clear all. It also has a settable downloading flag and an event for collection changes.
 */
using Axis.Core.DependencyInjection;
using System;
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites {
    [SingleInstance]
    public interface IInternetSiteStore {
        event EventHandler IsCollectionChanged;
        bool IsDownloading { get; set; }

        void Clear();
        IEnumerable<StoredInternetSite> GetSites();
        void RemoveSites(IEnumerable<StoredInternetSite> storedInternetSitesToRemove);
        void StoreSite(StoredInternetSite storedInternetSite);
    }
}
