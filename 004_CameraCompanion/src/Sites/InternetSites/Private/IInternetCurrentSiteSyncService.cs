/*
 * Declares syncing the current site using OAuth credentials, or from local internet settings
 * alone.
 */
using Axis.Web.OAuth;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private {
    internal interface IInternetCurrentSiteSyncService {
        Task SynchronizeSiteAsync(TokenCredentials credentials, CancellationToken ct);
        void SynchronizeSiteWithLocalInternetSettings();
    }
}
