/*
 * Turns agent operations into Request objects. Each method asks the URI helper for an encoded URL
 * built from a path template and its arguments, and the claim and credential methods also
 * serialize a DTO as the JSON payload. Remove and list requests keep the default empty payload,
 * and NorraRiaClient's GET and DELETE methods do not read a payload at all.
 */
using System;
using NorraRia.Common;
using NorraRia.Internal;

using RequestBase = NorraRia.Common.Request;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    internal class AgentRequestBuilder : IAgentRequestBuilder
    {
        private readonly IUriHelper uriHelper;
        private readonly IJsonSerializer jsonSerializer;

        public AgentRequestBuilder(IUriHelper uriHelper, IJsonSerializer jsonSerializer)
        {
            this.uriHelper = uriHelper;
            this.jsonSerializer = jsonSerializer;
        }

        public RequestBase BuildClaimAgentRequest(string agentToken, string folderId)
        {
            Uri uri = uriHelper.BuildEncodedUrl("/communicationagents/claim");

            // The folder id is nested as a reference object, so the body holds a folder member
            // with its own "id" key beside the token.
            var dto = new TokenClaimDto(agentToken, new ReferenceDto(folderId));

            string payload = jsonSerializer.SerializeObject(dto);

            return new RequestBase(uri, payload);
        }

        public RequestBase BuildSetDefaultCredentialsRequest(string agentToken, CredentialsDto credentials)
        {
            Uri uri = uriHelper.BuildEncodedUrl("/communicationagents/{0}/credentials", agentToken);

            string payload = jsonSerializer.SerializeObject(credentials);

            return new RequestBase(uri, payload);
        }

        public RequestBase BuildRemoveAgentRequest(string agentId)
        {
            return new RequestBase(uriHelper.BuildEncodedUrl("/communicationagents/{0}", agentId));
        }

        public RequestBase BuildSetDeviceCredentialsRequest(string agentId, string deviceMac, CredentialsDto credentialsDto)
        {
            // The agent id and device MAC are passed in placeholder order, {0} then {1}.
            Uri uri = uriHelper.BuildEncodedUrl("/communicationagents/{0}/devices/{1}/credentials", agentId, deviceMac);

            string payload = jsonSerializer.SerializeObject(credentialsDto);

            return new RequestBase(uri, payload);
        }

        public RequestBase BuildGetAllAgentsInFolderRequest(string folderId)
        {
            return new RequestBase(uriHelper.BuildEncodedUrl("/folders/{0}/communicationagents", folderId));
        }
    }
}
