/*
 * An immutable record of a gateway's serial, address, HTTP and HTTPS ports and certificate
 * thumbprint. Every property is marked Required.Always, so Json.NET rejects JSON that lacks any of
 * them or holds null. The constructor refuses a blank serial or address.
 */
using Newtonsoft.Json;
using CameraCompanion.SetupWizard;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway
{
    public class GatewayDevice
    {
        public GatewayDevice(string serial, string address, uint httpPort, uint httpsPort, string certificateThumbprint)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

            Serial = serial;
            Address = address;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            // A null thumbprint becomes an empty string so the property is never null, which
            // Required.Always also demands when Json.NET writes the object.
            Thumbprint = certificateThumbprint ?? "";
        }

        [JsonProperty(Required = Required.Always)]
        public string Serial { get; }

        [JsonProperty(Required = Required.Always)]
        public string Address { get; }

        [JsonProperty(Required = Required.Always)]
        public uint HttpPort { get; }

        [JsonProperty(Required = Required.Always)]
        public uint HttpsPort { get; }

        [JsonProperty(Required = Required.Always)]
        public string Thumbprint { get; }
    }
}
