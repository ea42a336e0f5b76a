// Stand-in for the maker's Axis.Vapix device API: what the remote-access add-on of a simulated device was
// given in its one-time setup (see SimulatedRemoteAccessSetup), and the add-on's own TLS certificate.
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public partial class SimulatedDevice
    {
        /// <summary>By step: each parameter by its name (ProxyEnable, ProxyHost, ProxyPort, WebPort), Salt, Address, Password, Token and Secret.</summary>
        [JsonIgnore]
        public Dictionary<string, string> RemoteAccessSetup => Table(nameof(RemoteAccessSetup), () => new Dictionary<string, string>());

        [JsonProperty]
        internal SimulatedCertificate RemoteAccessCertificate { get; set; }
    }
}
