/*
 * Describes one agent in a folder listing. All three members are Required.Always, and AgentType
 * maps to the JSON key "type", so a response lacking any of them fails deserialization.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    [JsonObject]
    public class AgentInfoDto
    {
        public AgentInfoDto(string id, string name, string type)
        {
            Id = id;
            Name = name;
            AgentType = type;
        }
        
        [JsonProperty(Required = Required.Always)]
        public string Id { get; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        [JsonProperty("type", Required = Required.Always)]
        public string AgentType { get; }
    }
}
