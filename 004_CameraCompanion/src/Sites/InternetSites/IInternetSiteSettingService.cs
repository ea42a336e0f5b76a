/*
 * Declares reading and writing the internet site setting, either as one internet site or as a
 * collection of stored internet sites.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites {
    public interface IInternetSiteSettingService {
        InternetSite GetInternetSite();
        IEnumerable<StoredInternetSite> GetInternetSites();
        void SetInternetSite(InternetSite internetSite);
        void SetInternetSites(IEnumerable<StoredInternetSite> storedInternetSites);
    }
}
