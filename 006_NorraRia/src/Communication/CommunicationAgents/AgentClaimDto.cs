/*
 * Immutable agent description returned by a claim. Both members are Required.Always, so Json.NET
 * rejects JSON that lacks either Id or Name.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    [JsonObject]
    public class AgentClaimDto
    {
        public AgentClaimDto(string id, string name)
        {
            Id = id;
            Name = name;
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }
    }
}
