/*
 * Claim body: a required token plus an optional folder reference, serialized as a nested object
 * whose own "id" is required.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    [JsonObject]
    internal class TokenClaimDto
    {
        public TokenClaimDto(string token, ReferenceDto folder)
        {
            Token = token;
            Folder = folder;
        }

        [JsonProperty(Required = Required.Always)]
        public string Token { get; }

        public ReferenceDto Folder { get; }
    }
}
