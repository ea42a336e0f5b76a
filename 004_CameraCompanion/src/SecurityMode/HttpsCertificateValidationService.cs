/*
 * Decides whether an HTTPS server certificate is accepted. A certificate that passes normal TLS
 * validation is accepted, and one that fails is still accepted if its hash matches a thumbprint
 * held in the gateway or device trusted-certificate cache. Both caches are read on every call, so
 * certificates added to them take effect on the next handshake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Axis.Core.Contracts;

namespace CameraCompanion.SecurityMode
{
    public class HttpsCertificateValidationService : IHttpsCertificateValidationService
    {
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;

        public HttpsCertificateValidationService(
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache,
            ITrustedGatewayCertificateCache trustedGatewayCertificateCache)
        {
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
        }

        public bool CertificateCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            Parameter.RequiresNotNull(certificate, nameof(certificate));

            // Any policy error, such as a name mismatch or an untrusted chain, falls through to
            // the thumbprint lookup rather than rejecting outright.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            var trustedCertificates = trustedGatewayCertificateCache
                .GetCertificates()
                .Concat(trustedDeviceCertificateCache.GetCertificates());

            var trusted = IsTrustedCertificate(certificate, trustedCertificates);
            return trusted;
        }

        private static bool IsTrustedCertificate(
            X509Certificate certificate,
            IEnumerable<CertificateInfo> trustedCertificates)
        {
            var certificateThumbprint = certificate.GetCertHashString();
            if (certificateThumbprint == null)
                return false;
            // GetCertHashString yields the hex SHA-1 hash in upper case, so the match ignores
            // case; Any stops at the first hit.
            return trustedCertificates.Any(trustedThumbprint => 
                certificateThumbprint.Equals(trustedThumbprint.Thumbprint, StringComparison.OrdinalIgnoreCase));
        }
    }
}
