using System;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// A trusted device certificate as the site's certificate list setting stores it: the serial
    /// number and the certificate thumbprint (kept under the name PublicKey).
    /// </summary>
    [Serializable]
    public class CertificateInfoSerializable
    {
        public CertificateInfoSerializable()
        {
        }

        public CertificateInfoSerializable(string serialNumber, string publicKey)
        {
            SerialNumber = serialNumber;
            PublicKey = publicKey;
        }

        public string SerialNumber { get; set; }

        public string PublicKey { get; set; }
    }
}
