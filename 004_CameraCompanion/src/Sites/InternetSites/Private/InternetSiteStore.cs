/*
 * Keeps downloaded internet sites in memory keyed by their Id, with every change to the dictionary
 * made under collectionLock and the change event raised after the lock is released. GetSites hands
 * out a copy, so callers can enumerate it while other threads store or remove sites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetSiteStore : IInternetSiteStore
    {
        private readonly object collectionLock = new object();
        private readonly IDictionary<string, StoredInternetSite> storedInternetSites = new Dictionary<string, StoredInternetSite>();

        public event EventHandler IsCollectionChanged;

        public bool IsDownloading { get; set; }

        public void Clear()
        {
            lock (collectionLock)
            {
                storedInternetSites.Clear();
            }
        }

        public IEnumerable<StoredInternetSite> GetSites()
        {
            lock (collectionLock)
            {
                return storedInternetSites.Values.ToList();
            }
        }

        public void StoreSite(StoredInternetSite storedInternetSite)
        {
            lock (collectionLock)
            {
                Log.Info("Storing site {0}", storedInternetSite);
                // Stores a new site or replaces an existing one with the same Id; the event is
                // raised in both cases.
                storedInternetSites[storedInternetSite.Id] = storedInternetSite;
            }
            OnCollectionChanged();
        }

        public void RemoveSites(IEnumerable<StoredInternetSite> storedInternetSitesToRemove)
        {
            bool updated = false;
            lock (collectionLock)
            {
                Log.Info("Removing sites {0}", String.Join(",", storedInternetSitesToRemove));
                // The input may be a lazy query, so it is materialized inside the lock; Ids that
                // are not present are ignored and raise no event.
                foreach (var storedInternetSite in storedInternetSitesToRemove.ToList())
                {
                    if (storedInternetSites.Remove(storedInternetSite.Id))
                        updated = true;
                }
            }

            if (updated)
            {
                OnCollectionChanged();
            }
        }

        private void OnCollectionChanged()
        {
            IsCollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
