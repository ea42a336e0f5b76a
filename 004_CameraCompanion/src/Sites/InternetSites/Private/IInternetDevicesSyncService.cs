/*
 * Declares syncing the current site's devices from an internet site.
 */
namespace CameraCompanion.Sites.InternetSites.Private {
    internal interface IInternetDevicesSyncService {
        void SynchronizeCurrentSiteDevices(InternetSite internetSite);
    }
}
