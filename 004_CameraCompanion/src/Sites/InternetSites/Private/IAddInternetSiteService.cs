/*
 * Declares adding a site as an internet site with its cameras, non-camera devices and
 * certificates, using OAuth token credentials, and returning the added internet site.
 */
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private {
    internal interface IAddInternetSiteService {
        Task<AddedInternetSite> AddSiteAsync(Site site, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates, TokenCredentials credentials, CancellationToken ct);
    }
}
