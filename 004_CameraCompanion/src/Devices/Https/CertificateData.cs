/*
 * Wraps a device certificate with a string id and exposes its issuer, subject and validity dates
 * as strings for display, while GetX509Certificate2 hands back the same wrapped instance.
 */
using System.Security.Cryptography.X509Certificates;

namespace CameraCompanion.Devices.Https
{
    public class CertificateData
    {
        private readonly X509Certificate2 _certificate;

        public CertificateData(string id, X509Certificate2 certificate)
        {
            Id = id;
            _certificate = certificate;
        }

        public string Id { get; }

        public string Issuer => _certificate.Issuer;

        public string Subject => _certificate.Subject;

        /// <summary>
        /// DateTime.ToString() with no format uses the current culture, so this text is for display
        /// and should not be parsed back.
        /// </summary>
        public string ValidFrom => _certificate.NotBefore.ToString();

        public string ValidTo => _certificate.NotAfter.ToString();

        public X509Certificate2 GetX509Certificate2() => _certificate;
    }
}
