using Axis.Core.Contracts;
using Axis.Web.OAuth;
using Axis.Web.Sites.Rest;
using Axis.Web.Sites.Rest.Cameras;
using Axis.Web.Sites.Rest.Certificate;
using Axis.Web.Sites.Rest.NonCameraDevices;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private
{
    /// <summary>
    /// Cloud site calls through the site web service; a site is found in the cloud by its
    /// InternetId. Also adds local sites to the cloud.
    /// </summary>
    internal class InternetSiteService : IInternetSiteService, IAddInternetSiteService
    {
        private readonly ISiteClient siteClient;

        public InternetSiteService(ISiteClient siteClient)
        {
            this.siteClient = siteClient;
        }

        public Task<long> ReplaceSiteAsync(Site site, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates, TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.Requires(site.IsInternetSite, nameof(site));
            return siteClient.ReplaceSiteAsync(ToDto(site, cameras, nonCameraDevices, certificates), credentials, ct);
        }

        public Task RemoveSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.Requires(site.IsInternetSite, nameof(site));
            return siteClient.RemoveSiteAsync(site.InternetId, credentials, ct);
        }

        public async Task<InternetSite> GetSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.Requires(site.IsInternetSite, nameof(site));
            var dto = await siteClient.GetSiteAsync(site.InternetId, credentials, ct).ConfigureAwait(false);

            // A freshly read site has no local changes: its local version is the cloud version.
            return new InternetSite(dto.Id, dto.Version, dto.Version, dto.Name, dto.CreatedDate,
                dto.Cameras.Select(ToInternetCamera).ToList(),
                dto.NonCameraDevices.Select(d => new NonCameraDevice(d)).ToList(),
                dto.Certificates.Select(c => new CertificateInfo(c)).ToList());
        }

        public async Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct)
        {
            var dtos = await siteClient.ListSitesAsync(credentials, ct).ConfigureAwait(false);
            // The local id is not known here; callers match cloud sites on InternetId.
            return dtos.Select(s => new Site(s.Name, Guid.Empty, s.Id, s.Version)).ToList();
        }

        public async Task<AddedInternetSite> AddSiteAsync(Site site, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates, TokenCredentials credentials, CancellationToken ct)
        {
            SiteDto added;
            try
            {
                added = await siteClient.AddSiteAsync(ToDto(site, cameras, nonCameraDevices, certificates), credentials, ct).ConfigureAwait(false);
            }
            catch (SiteNameExistsWebException)
            {
                throw new ExistingSiteException(await ListSitesAsync(credentials, ct).ConfigureAwait(false));
            }

            return new AddedInternetSite(added.Id, added.Version);
        }

        private static SiteDto ToDto(Site site, IEnumerable<StoredCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, IEnumerable<CertificateInfo> certificates)
        {
            return new SiteDto
            {
                Id = site.InternetId,
                Version = site.InternetVersion ?? 0,
                Name = site.Name,
                Cameras = cameras.Select(c => new CameraDto
                {
                    SerialNumber = c.SerialNumber,
                    Name = c.Name,
                    VideoSourceIndex = c.VideoSourceIndex,
                    ManualAddress = c.Address,
                    ManualPort = c.Port,
                    HttpsPort = c.HttpsConfiguration.Port,
                    HttpsConfigured = c.HttpsConfiguration.IsConfigured,
                    Links = c.CameraLinks.Select(l => new CameraLinkDto { SerialNumber = l.SerialNumber, LinkType = l.LinkType, Info = l.Info }).ToList(),
                }).ToList(),
                NonCameraDevices = nonCameraDevices.Select(d => new NonCameraDeviceDto
                {
                    SerialNumber = d.SerialNumber,
                    Name = d.Name,
                    ProductAddress = d.Address,
                    HttpPort = d.HttpPort,
                    HttpsPort = d.HttpsConfiguration.Port,
                    DeviceType = d.ProductType.ToString(),
                }).ToList(),
                Certificates = certificates.Select(c => new CertificateDto { SerialNumber = c.SerialNumber, PublicKey = c.Thumbprint }).ToList(),
            };
        }

        private static InternetCamera ToInternetCamera(CameraDto c)
        {
            return new InternetCamera(c.SerialNumber, c.Name, c.VideoSourceIndex, c.ManualAddress, c.ManualPort,
                new HttpsConfiguration(c.HttpsPort, c.HttpsConfigured), c.HostName,
                ParseAddress(c.LocalAddress), c.LocalPort, ParseAddress(c.ExternalAddress), c.ExternalPort,
                c.Links.Select(l => new CameraLink(l.SerialNumber, l.LinkType, l.Info)).ToList());
        }

        private static IPAddress ParseAddress(string address)
        {
            return IPAddress.TryParse(address ?? string.Empty, out var parsed) ? parsed : null;
        }
    }
}
