/*
 * Declares uploading one site, or all non-internet sites, using OAuth token credentials.
 */
using Axis.Web.OAuth;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private {
    internal interface IUploadInternetSiteService {
        Task UploadAllNonInternetSitesAsync(TokenCredentials credentials, CancellationToken ct);
        Task UploadNonInternetSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct);
    }
}
