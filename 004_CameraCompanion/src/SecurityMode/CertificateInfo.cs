/*
 * Holds a certificate's serial number and thumbprint as an immutable pair, built either from raw
 * strings or from one of three transfer shapes. Each of those shapes stores the thumbprint in a
 * field named PublicKey, which the constructors copy into Thumbprint. The caches and the settings
 * service key these objects by SerialNumber, and HTTPS validation matches on Thumbprint.
 */
using CameraCompanion.Settings.Models;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Web.Sites.Rest.Certificate;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.SecurityMode
{
    public class CertificateInfo
    {
        /// <summary>
        /// Only this constructor rejects empty or whitespace values; the other constructors copy
        /// whatever the source object holds.
        /// </summary>
        public CertificateInfo(string serialNumber, string thumbprint)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNullOrWhiteSpace(thumbprint, nameof(thumbprint));

            SerialNumber = serialNumber;
            Thumbprint = thumbprint;
        }

        public CertificateInfo(InternetCertificateInfo serializable)
        {
            Parameter.RequiresNotNull(serializable, nameof(serializable));

            SerialNumber = serializable.SerialNumber;
            Thumbprint = serializable.PublicKey;
        }

        public CertificateInfo(CertificateInfoSerializable serializable)
        {
            Parameter.RequiresNotNull(serializable, nameof(serializable));

            SerialNumber = serializable.SerialNumber;
            Thumbprint = serializable.PublicKey;
        }

        public CertificateInfo(CertificateDto certificateDto)
        {
            Parameter.RequiresNotNull(certificateDto, nameof(certificateDto));

            SerialNumber = certificateDto.SerialNumber;
            Thumbprint = certificateDto.PublicKey;
        }

        public string SerialNumber { get; }
        public string Thumbprint { get; }
    }
}
