/*
 * Immutable JSON model describing how a camera is reached through an NVR tunnel: the camera
 * address and serial number, the tunnel port, and the NVR address and port. Every property is
 * marked required, so JSON lacking any of them fails to deserialize. Values are bound through the
 * constructor because the properties have no setters.
 */
using Newtonsoft.Json;

namespace CameraCompanion.Sites.InternetSites.Models
{
    [JsonObject]
    public class CameraTunnelConfiguration
    {
        public CameraTunnelConfiguration(string address, string serialNumber, uint tunnelPort, string nvrAddress, uint nvrPort)
        {
            Address = address;
            SerialNumber = serialNumber;
            TunnelPort = tunnelPort;
            NvrAddress = nvrAddress;
            NvrPort = nvrPort;
        }

        [JsonProperty(Required = Required.Always)]
        public string Address { get; }

        [JsonProperty(Required = Required.Always)]
        public string SerialNumber { get; }

        [JsonProperty(Required = Required.Always)]
        public string NvrAddress { get; }

        [JsonProperty(Required = Required.Always)]
        public uint NvrPort { get; }

        [JsonProperty(Required = Required.Always)]
        public uint TunnelPort { get; }
    }
}
