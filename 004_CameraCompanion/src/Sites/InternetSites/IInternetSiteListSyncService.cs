/*
 * Declares an async, cancellable synchronization of the site list using OAuth token credentials.
 */
using Axis.Web.OAuth;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites {
    public interface IInternetSiteListSyncService  {
        Task SynchronizeSiteListAsync(TokenCredentials credentials, CancellationToken ct);
    }
}
