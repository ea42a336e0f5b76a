using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Communication.CommunicationAgents
{
    /// <summary>
    ///     Provides access to communication agents
    /// </summary>
    public interface ICommunicationAgentClient
    {
        /// <summary>
        ///     Claim ownership of an agent
        /// </summary>
        /// <param name="agentToken">The token for the agent</param>
        /// <param name="folderId">The folder in which the agent will reside</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Result of the claim agent operation containing information related to
        ///     the claimed agent
        /// </returns>
        /// <seealso cref="AgentClaimDto"/>
        Task<Response<AgentClaimDto>> ClaimAgentAsync(string agentToken, string folderId, CancellationToken ct);

        /// <summary>
        ///     Set the default and un-authenticating credentials for an agent
        /// </summary>
        /// <param name="agentToken">The token belonging to the agent</param>
        /// <param name="credentials">
        ///     Default unauthenticating credentials to use when onboarding and using agent
        /// </param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing the result of the set credentials operation</returns>
        Task<Response> SetDefaultCredentialsAsync(string agentToken, NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        ///     Remove ownership of the agent thereby unregistering the agent
        /// </summary>
        /// <param name="agentId">The agent that needs unregistering</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing the result of the operation</returns>
        Task<Response> RemoveAgentAsync(string agentId, CancellationToken ct);

        /// <summary>
        ///     Set custom credentials for a particular device
        /// </summary>
        /// <param name="agentId">Id of the communication agent the device is connected to</param>
        /// <param name="deviceMac">MAC address of device</param>
        /// <param name="credentials">
        ///     Unauthenticating credentials to use when communicating with device
        /// </param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing result of the set credentials operation with information about
        ///     the certificate expiry set on the credentials
        /// </returns>
        /// <seealso cref="SetDeviceCredentialsResultDto"/>
        Task<Response<SetDeviceCredentialsResultDto>> SetDeviceCredentialsAsync(string agentId, string deviceMac,
            NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        ///     Get all of the agents residing in a particular folder
        /// </summary>
        /// <param name="folderId">The folder for which to find agents</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response wrapping all the agents in the folder</returns>
        /// <seealso cref="AgentInfoDto"/>
        Task<Response<IReadOnlyList<AgentInfoDto>>> GetAllAgentsInFolderAsync(string folderId, CancellationToken ct);
    }
}
