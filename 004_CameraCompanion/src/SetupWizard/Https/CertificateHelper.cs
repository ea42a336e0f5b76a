/*
 * Extension helpers that turn a certificate payload's DataField bytes into an X509Certificate2,
 * then read its thumbprint, check its chain or return it. Every BinaryData path goes through
 * GetCertificateRawData, so a payload with no data fails with a CryptographicException.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Axis.Core.Contracts;
using Axis.Vapix.DeviceService;

namespace CameraCompanion.SetupWizard.Https
{
    internal static class CertificateHelper
    {
        public static string ExtractThumbprint(this BinaryData certificateData)
        {
            Parameter.RequiresNotNull(certificateData, nameof(certificateData));
            return ExtractThumbprint(GetCertificateRawData(certificateData));
        }

        public static bool ThumbprintMatch(this Certificate certificate, string thumbprint)
        {
            // The string comparison is ordinal and case-sensitive. The expected thumbprint must
            // therefore match the uppercase hex that X509Certificate2.Thumbprint returns.
            return ExtractThumbprint(certificate.Certificate1Field) == thumbprint;
        }

        public static string ExtractThumbprint(byte[] rawData)
        {
            using (var cert = new X509Certificate2(rawData))
            {
                return cert.Thumbprint;
            }
        }

        public static bool ValidateCertificate(this BinaryData certificateData)
        {
            Parameter.RequiresNotNull(certificateData, nameof(certificateData));

            var rawData = GetCertificateRawData(certificateData);
            using (var cert = new X509Certificate2(rawData))
            {
                // Verify builds and checks the chain with the default system policy. It returns
                // false rather than throwing when validation fails.
                return cert.Verify();
            }
        }

        public static X509Certificate2 GetX509Certificate2(this BinaryData certificateData)
        {
            Parameter.RequiresNotNull(certificateData, nameof(certificateData));

            var rawData = GetCertificateRawData(certificateData);
            // This certificate is not disposed here, unlike in the other helpers, so the caller
            // owns it.
            return new X509Certificate2(rawData);
        }

        private static byte[] GetCertificateRawData(BinaryData certificateData)
        {
            var data = certificateData.DataField?.ToArray();
            if (data == null)
                throw new System.Security.Cryptography.CryptographicException("Invalid certificate response");

            return data;
        }
    }
}
