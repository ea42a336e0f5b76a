/*
 * Declares the internet site operations, each taking OAuth token credentials and a cancellation
 * token. They replace a site with its cameras, non-camera devices and certificates, remove it,
 * fetch it, or list sites.
 */
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites {
    public interface IInternetSiteService {
        Task<long> ReplaceSiteAsync(Site site, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates, TokenCredentials credentials, CancellationToken ct);
        Task RemoveSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct);
        Task<InternetSite> GetSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct);
        Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct);
    }

}
