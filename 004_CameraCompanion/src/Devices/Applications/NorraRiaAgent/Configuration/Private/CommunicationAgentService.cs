/*
 * Wraps the communication agent client so callers get plain results instead of response objects.
 * Each public method checks its arguments, calls the matching client method and, when the response
 * has HasError set, logs a warning with the response status and returns null or false. On success
 * the response data is mapped to a CommunicationAgent, a credentials flag or a sequence of agent
 * ids. The only state is the injected client, so no call order is required.
 */
using NorraRia.Communication.CommunicationAgents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
// Suppress warnings as S4457 because the method calls both async and sync code, so a "hybrid" solution is needed
// https://sonarsource.github.io/rspec/#/rspec/S4457/csharpsquid
#pragma warning disable S4457

    internal class CommunicationAgentService : ICommunicationAgentService
    {
        private readonly ICommunicationAgentClient communicationAgentClient;

        public CommunicationAgentService(ICommunicationAgentClient communicationAgentClient)
        {
            this.communicationAgentClient = communicationAgentClient;
        }

        public async Task<CommunicationAgent> ClaimAgentAsync(Device device, DeploymentAgentInfo deploymentAgentInfo, string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(deploymentAgentInfo, nameof(deploymentAgentInfo));
            Parameter.RequiresNotNullOrWhiteSpace(folderId, nameof(folderId));

            // Only the token of the deployment agent info reaches the client; the device is used
            // only in the warning message.
            var response = await communicationAgentClient.ClaimAgentAsync(deploymentAgentInfo.Token, folderId, ct);

            if (response.HasError)
            {
                var logMessage = $"Failed to claim NorraRia Deployment Agent for device {device}.";
                Log.Warn($"{logMessage} Status: {response.Status}.");
                // Null is the failure signal, so callers must check for it before using the agent.
                return null;
            }

            return ConvertFromDtoToCommunicationAgent(response.Data);
        }

        public async Task<bool> SetDeviceCredentialsOnAgentAsync(string agentId, string deviceSerial, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentId, nameof(agentId));
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial, nameof(deviceSerial));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var response = await communicationAgentClient.SetDeviceCredentialsAsync(agentId, deviceSerial, credentials, ct);

            if (response.HasError)
            {
                var logMessage = "Failed to set credentials for device " + deviceSerial + " on agent.";
                Log.Warn($"{logMessage} Status: {response.Status}");
                return false;
            }

            // A call without error can still yield false, because the result is the
            // CredentialsWork flag the service reports. So false means either the call failed or
            // the credentials did not work.
            return response.Data.CredentialsWork;
        }

        public async Task<bool> SetAgentDefaultCredentialsAsync(string agentId, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentId, nameof(agentId));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var response = await communicationAgentClient.SetDefaultCredentialsAsync(agentId, credentials, ct);

            if (response.HasError)
            {
                var logMessage = "Failed to updated credentials on NorraRia Deployment Agent.";
                Log.Warn($"{logMessage} Status: {response.Status}.");
                return false;
            }

            // Success here depends only on HasError; the response data is not read.
            return true;
        }

        public async Task<bool> RemoveAgentAsync(string agentId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(agentId, nameof(agentId));

            var response = await communicationAgentClient.RemoveAgentAsync(agentId, ct);
            if(response.HasError)
            {
                Log.Warn($"Failed to remove communication agent {agentId}. Status: {response.Status}.");
            }
            // Negating HasError gives true on success and false after the warning above.
            return !response.HasError;
        }

        public async Task<IEnumerable<string>> GetAllAgentIdsInFolderAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId, nameof(folderId));

            var response = await communicationAgentClient.GetAllAgentsInFolderAsync(folderId, ct);
            if (response.HasError)
            {
                Log.Warn($"Failed to get all communication agents in {folderId}. " +
                    $"Status: {response.Status}.");
                // Null, not an empty sequence, marks failure, so a folder without agents stays
                // distinguishable from a failed call.
                return null;
            }

            return ConvertFromDtoToAgentId(response.Data);
        }

        private static IEnumerable<string> ConvertFromDtoToAgentId(IEnumerable<AgentInfoDto> responseData)
        {
            // Select is deferred, so ids are read from the DTOs only when the caller enumerates
            // the result, and again on each enumeration.
            return responseData.Select(ConvertFromAgentInfoDtoToAgentId);
        }

        private static string ConvertFromAgentInfoDtoToAgentId(AgentInfoDto responseData)
        {
            return responseData.Id;
        }

        private static CommunicationAgent ConvertFromDtoToCommunicationAgent(AgentClaimDto responseData)
        {
            // Only Id and Name are carried over from the claim DTO.
            return new CommunicationAgent(responseData.Id, responseData.Name);
        } 
    }

#pragma warning restore S4457 // "async" methods should not be wrappers
}
