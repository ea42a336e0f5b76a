using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.LogIn.Private
{
    /// <summary>
    /// Before a log in, the trusted device certificates come from the site's certificate list and
    /// the gateway certificates from the tunnel configuration of the site's cameras, as the cloud
    /// sync fills them.
    /// </summary>
    internal class CertificateCachesInitializer : ICertificateCachesInitializer
    {
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;
        private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;

        public CertificateCachesInitializer(
            ICertificateListSettingsService certificateListSettingsService,
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache,
            ITrustedGatewayCertificateCache trustedGatewayCertificateCache,
            IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper)
        {
            this.certificateListSettingsService = certificateListSettingsService;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
            this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
        }

        public void Initialize(IEnumerable<StoredCamera> cameras)
        {
            foreach (var certificateInfo in certificateListSettingsService.GetCertificates())
            {
                trustedDeviceCertificateCache.AddOrUpdate(certificateInfo);
            }

            var gatewayCertificates =
                from camera in cameras
                let config = externalDeviceConfigurationHelper.TryGetSerializedConfig(camera)
                where config != null
                let thumbprint = externalDeviceConfigurationHelper.TryParseTunnelConfig(config)?.Thumbprint
                where !string.IsNullOrWhiteSpace(thumbprint)
                select new CertificateInfo(camera.SerialNumber, thumbprint);
            foreach (var certificateInfo in gatewayCertificates)
            {
                trustedGatewayCertificateCache.AddOrUpdate(certificateInfo);
            }
        }
    }
}
