/*
 * Immutable result telling whether the supplied device credentials work. Json.NET rejects any body
 * lacking CredentialsWork because it is Required.Always.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    [JsonObject]
    public class SetDeviceCredentialsResultDto
    {
        public SetDeviceCredentialsResultDto(bool credentialsWork)
        {
            CredentialsWork = credentialsWork;
        }
        
        [JsonProperty(Required = Required.Always)]
        public bool CredentialsWork { get; }
    }
}
