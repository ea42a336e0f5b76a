/*
 * Carries a user name and password as JSON members, both Required.Always. It is the body for
 * default and per-device credential requests.
 */
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    internal class CredentialsDto
    {
        public CredentialsDto(string username, string password)
        {
            Username = username;
            Password = password;
        }

        [JsonProperty(Required = Required.Always)]
        public string Username { get; }

        [JsonProperty(Required = Required.Always)]
        public string Password { get; }
    }
}
