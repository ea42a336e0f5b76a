/*
 * Immutable wrapper for a user name that Json.NET requires whenever this object is serialized or
 * deserialized.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    [JsonObject]
    public class DefaultUserNameDto
    {
        public DefaultUserNameDto(string userName)
        {
            UserName = userName;
        }
        
        [JsonProperty(Required = Required.Always)]
        public string UserName { get; }
    }
}
