// Stand-in for the maker's Axis.Vapix device API: the HTTPS certificates on a simulated device.
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Newtonsoft.Json;

    public partial class SimulatedDevice
    {
        public List<SimulatedCertificate> DeviceCertificates { get; } = new List<SimulatedCertificate>();

        [JsonProperty]
        internal bool DefaultCertificateMade { get; set; }
    }

    public class SimulatedCertificate
    {
        public string Id { get; set; }

        public byte[] Der { get; set; }

        /// <summary>The certificate's RSA key with its private part, which the device's TLS server signs with.</summary>
        [JsonIgnore]
        public RSAParameters Key { get; set; }

        /// <summary>The key with its private part as the device state keeps it (serializers leave out RSAParameters' private part).</summary>
        [JsonProperty(nameof(Key))]
        private byte[] KeyBlob
        {
            get
            {
                using (var key = new RSACryptoServiceProvider())
                {
                    key.ImportParameters(Key);
                    return key.ExportCspBlob(true);
                }
            }

            set
            {
                using (var key = new RSACryptoServiceProvider())
                {
                    key.ImportCspBlob(value);
                    Key = key.ExportParameters(true);
                }
            }
        }

        public bool Active { get; set; }

        /// <summary>The certificate with its key as the device's TLS server presents it (see SimulatedTls).</summary>
        internal X509Certificate2 Server { get; set; }
    }
}
