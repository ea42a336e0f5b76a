/*
 * Converts raw response bodies from agent calls into typed Response objects. Each public Parse
 * method delegates to a private TryParse helper, which deserializes with the shared serializer,
 * catches JsonException and logs a warning. Any failure, including a body that deserializes to
 * null, becomes a Response with ProtocolError status and no data; success wraps the parsed value.
 * The parser only sees the body text, so the client checks status codes before calling it.
 */
using NorraRia.Common;
using Axis.Core.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    internal class AgentResponseParser : IAgentResponseParser
    {
        private readonly IJsonSerializer jsonSerializer;

        public AgentResponseParser(IJsonSerializer jsonSerializer)
        {
            this.jsonSerializer = jsonSerializer;
        }

        public Response<AgentClaimDto> ParseClaimAgentResponse(string content)
        {
            if (!TryParseConnectCommunicationAgent(content, out AgentClaimDto result))
            {
                return new Response<AgentClaimDto>(
                    Inventory.ResponseStatus.ProtocolError, null, null);
            }
            
            return new Response<AgentClaimDto>(result);
        }

        public Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>> ParseGetAllAgentsInFolderResponse(string content)
        {
            if (!TryParseConnectCommunicationAgents(content, out var result))
            {
                return new Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>(
                    Inventory.ResponseStatus.ProtocolError, null, null);
            }
            
            return new Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>(result);
        }

        public Response<SetDeviceCredentialsResultDto> ParseSetDeviceCredentialsResponse(string content)
        {
            if (!TryParseSetDeviceCredentialsResponse(content, out var result))
            {
                return new Response<SetDeviceCredentialsResultDto>(Inventory.ResponseStatus.ProtocolError, null, null);
            }

            return new Response<SetDeviceCredentialsResultDto>(result);
        }

        /// <summary>
        /// Returns true only for a non-null list, so a body holding JSON null is treated like a
        /// parse failure.
        /// </summary>
        private bool TryParseConnectCommunicationAgents(string content, out System.Collections.Generic.IReadOnlyList<AgentInfoDto> agents)
        {
            try
            {
                agents = jsonSerializer.DeserializeObject<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>(content);

                return agents != null;
            }
            catch (JsonException e)
            {
                Log.Warn($"Failed to parse Telvonex Connect Communication Agents. Error {e}.");

                // On failure the out list is an empty read-only list rather than null, but the
                // caller discards it and returns ProtocolError with null data.
                agents = Enumerable.Empty<AgentInfoDto>().ToList().AsReadOnly();

                return false;
            }
        }

        private bool TryParseConnectCommunicationAgent(string content, out AgentClaimDto dto)
        {
            try
            {
                dto = jsonSerializer.DeserializeObject<AgentClaimDto>(content);

                return dto != null;
            }
            catch (JsonException e)
            {
                Log.Warn($"Failed to parse Telvonex Connect Communication Agent. Error {e}.");

                // The out value must be assigned on every path, so a failure hands back null
                // alongside false.
                dto = null;

                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern for the credential-check result. Only JsonException is caught,
        /// so any other exception from the serializer propagates to the caller.
        /// </summary>
        private bool TryParseSetDeviceCredentialsResponse(string content, out SetDeviceCredentialsResultDto setDeviceCredentialsResultDto)
        {
            try
            {
                setDeviceCredentialsResultDto = jsonSerializer.DeserializeObject<SetDeviceCredentialsResultDto>(content);

                return setDeviceCredentialsResultDto != null;
            }
            catch (JsonException e)
            {
                Log.Warn($"Failed to parse Set Device Credentials response. Error {e}.");

                setDeviceCredentialsResultDto = null;

                return false;
            }
        }
    }
}
