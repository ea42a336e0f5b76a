/*
 * Immutable discovery counts plus a last-changed value kept as a raw string. No member is marked
 * required, so absent ones do not fail deserialization.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    [JsonObject]
    public class DeviceDiscoveryStatusDto
    {
        public DeviceDiscoveryStatusDto(string lastChanged, int discovered, int added, int notAdded)
        {
            LastChanged = lastChanged;
            Discovered = discovered;
            Added = added;
            NotAdded = notAdded;
        }

        public string LastChanged { get; }

        public int Discovered { get; }

        public int Added { get; }

        public int NotAdded { get; }
    }
}
