// Stand-in for the maker's Axis.Vapix device API: the HTTPS certificates on a simulated device.
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public partial class SimulatedDevice
    {
        [JsonIgnore]
        public List<SimulatedCertificate> DeviceCertificates { get; } = new List<SimulatedCertificate>();

        [JsonIgnore]
        internal bool DefaultCertificateMade { get; set; }
    }

    public class SimulatedCertificate
    {
        public string Id { get; set; }

        public byte[] Der { get; set; }

        public bool Active { get; set; }
    }
}
