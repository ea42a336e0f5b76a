/*
 * Performs the agent operations over HTTP by combining three collaborators. The request builder
 * makes a URL and payload, the NorraRia client sends it, and for calls that return data the
 * response parser turns the body into a typed result. Each method validates its arguments first,
 * then compares the status code with the single value it treats as success and converts any other
 * status without reading the body. Transport failures arrive as HttpRequestException, which the
 * header-appending HTTP client also raises for timeouts and cancellation, and they become failed
 * responses instead of being thrown.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;
using NorraRia.Inventory;
using Axis.Core.Contracts;
using Axis.Core.Logging;

using RequestBase = NorraRia.Common.Request;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    internal class CommunicationAgentClient : ICommunicationAgentClient
    {
        private readonly Internal.INorraRiaClient connectClient;
        private readonly IAgentRequestBuilder requestBuilder;
        private readonly IAgentResponseParser responseParser;

        public CommunicationAgentClient(Internal.INorraRiaClient connectClient,
            IAgentRequestBuilder requestBuilder, IAgentResponseParser responseParser)
        {
            this.connectClient = connectClient;
            this.requestBuilder = requestBuilder;
            this.responseParser = responseParser;
        }

        /// <summary>
        /// A claim succeeds only on 202 Accepted, after which the body is parsed into the claimed
        /// agent. A 200 OK, for example, is treated as an error and converted by status.
        /// </summary>
        public async Task<Response<AgentClaimDto>> ClaimAgentAsync(string agentToken, string folderId, CancellationToken ct)
        {
            // These checks run outside the try block, so whatever they raise is not caught by the
            // HttpRequestException handler.
            Parameter.RequiresNotNullOrWhiteSpace(agentToken);
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            
            try
            {
                RequestBase request = requestBuilder.BuildClaimAgentRequest(agentToken, folderId);
                
                HttpResponseMessage response = await connectClient.PostAsync(request, ct);
                
                // The status is checked before the content is read, so error bodies are never
                // parsed.
                if (response.StatusCode != HttpStatusCode.Accepted)
                {
                    return new Response<AgentClaimDto>(
                        Internal.ResponseStatusConverter.Convert(response.StatusCode), null, null);
                }

                string content = await response.Content.ReadAsStringAsync();
                
                return responseParser.ParseClaimAgentResponse(content);
            }
            catch (HttpRequestException e)
            {
                return new Response<AgentClaimDto>(e);
            }
        }

        /// <summary>
        /// Device credentials expect 200 OK with a body saying whether the credentials work. Only
        /// the credentials object is null-checked here, not its user name or password.
        /// </summary>
        public async Task<Response<SetDeviceCredentialsResultDto>> SetDeviceCredentialsAsync(string agentId,
            string deviceMac, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentId);
            Parameter.RequiresNotNullOrWhiteSpace(deviceMac);
            Parameter.RequiresNotNull(credentials);

            try
            {
                // The NetworkCredential is copied into a DTO, so only the user name and password
                // reach the serializer.
                RequestBase request = requestBuilder.BuildSetDeviceCredentialsRequest(agentId, deviceMac,
                    new CredentialsDto(credentials.UserName, credentials.Password));

                HttpResponseMessage response = await connectClient.PostAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<SetDeviceCredentialsResultDto>(
                        Internal.ResponseStatusConverter.Convert(response.StatusCode), null, null);
                }

                string content = await response.Content.ReadAsStringAsync();
                
                return responseParser.ParseSetDeviceCredentialsResponse(content);
            }
            catch (HttpRequestException e)
            {
                return new Response<SetDeviceCredentialsResultDto>(e);
            }
        }

        /// <summary>
        /// Setting default credentials needs a non-blank user name and password and expects 202
        /// Accepted. It never reads the response body, so success carries no data.
        /// </summary>
        public async Task<Response> SetDefaultCredentialsAsync(string agentToken, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentToken);
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNullOrWhiteSpace(credentials.UserName);
            Parameter.RequiresNotNullOrWhiteSpace(credentials.Password);

            try
            {
                RequestBase request = requestBuilder.BuildSetDefaultCredentialsRequest(agentToken, new CredentialsDto(credentials.UserName, credentials.Password));
                HttpResponseMessage response = await connectClient.PostAsync(request, ct);

                // Only the status code is logged, not the body.
                Log.Debug(response.StatusCode);
                
                return response.StatusCode == HttpStatusCode.Accepted
                    ? new Response(ResponseStatus.Ok, null)
                    : new Response(Internal.ResponseStatusConverter.Convert(response.StatusCode), null);
            }
            catch (HttpRequestException e)
            {
                return new Response(e);
            }
        }

        /// <summary>
        /// Removal sends DELETE and treats 202 Accepted as success. Unlike the claim and credential
        /// calls, it reports a transport failure as NetworkError with the exception message instead
        /// of passing the exception itself.
        /// </summary>
        public async Task<Response> RemoveAgentAsync(string agentId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentId);

            try
            {
                RequestBase request = requestBuilder.BuildRemoveAgentRequest(agentId);
                HttpResponseMessage response = await connectClient.DeleteAsync(request, ct);

                Log.Debug(response.StatusCode);

                return response.StatusCode == HttpStatusCode.Accepted
                    ? new Response(ResponseStatus.Ok, null)
                    : new Response(Internal.ResponseStatusConverter.Convert(response.StatusCode), null);
            }
            catch (HttpRequestException e)
            {
                return new Response(ResponseStatus.NetworkError, e.Message);
            }
        }

        /// <summary>
        /// Listing expects 200 OK and parses the body as an agent list. Transport failures here
        /// also map to NetworkError with the message.
        /// </summary>
        public async Task<Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>> GetAllAgentsInFolderAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            try
            {
                RequestBase request = requestBuilder.BuildGetAllAgentsInFolderRequest(folderId);
                HttpResponseMessage response = await connectClient.GetAsync(request, ct);

                Log.Debug(response.StatusCode);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>(
                        Internal.ResponseStatusConverter.Convert(response.StatusCode), null, null);
                }
                
                string content = await response.Content.ReadAsStringAsync();
                
                return responseParser.ParseGetAllAgentsInFolderResponse(content);
            }
            catch (HttpRequestException e)
            {
                return new Response<System.Collections.Generic.IReadOnlyList<AgentInfoDto>>(ResponseStatus.NetworkError, e.Message, null);
            }
        }
    }
}
