using NorraRia.Common;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    /// <summary>
    ///     Interface for classes that build requests for using communication agent endpoints
    /// </summary>
    internal interface IAgentRequestBuilder
    {
        /// <summary>
        ///     Build a request to claim ownership of an agent
        /// </summary>
        /// <param name="agentToken">The token for the claiming agent</param>
        /// <param name="folderId">The folder in which the agent will reside</param>
        /// <returns>The built request</returns>
        Request BuildClaimAgentRequest(string agentToken, string folderId);

        /// <summary>
        ///     Build a request to set the default and un-authenticating credentials for an agent
        /// </summary>
        /// <param name="agentToken">The token belonging to the agent</param>
        /// <param name="credentials">
        ///     Default unauthenticating credentials to use when onboarding and using agent
        /// </param>
        /// <returns>The bulid request</returns>
        Request BuildSetDefaultCredentialsRequest(string agentToken, CredentialsDto credentials);

        /// <summary>
        ///     Build a request to remove ownership of the agent thereby unregistering the agent
        /// </summary>
        /// <param name="agentId">The agent that needs unregistering</param>
        /// <returns>The built request</returns>
        Request BuildRemoveAgentRequest(string agentId);

        /// <summary>
        ///     Build a request to set custom credentials for a particular device
        /// </summary>
        /// <param name="agentId">Id of the device the agent is connected to</param>
        /// <param name="deviceMac">MAC address of the device</param>
        /// <param name="credentialsDto">
        ///     Unauthenticating credentials to use when communicating with device
        /// </param>
        /// <returns>The built request</returns>
        Request BuildSetDeviceCredentialsRequest(string agentId, string deviceMac, CredentialsDto credentialsDto);

        /// <summary>
        ///     Build a request to get all the agents residing in a particular folder
        /// </summary>
        /// <param name="folderId">The folder for which to find agents</param>
        /// <returns>The built request</returns>
        Request BuildGetAllAgentsInFolderRequest(string folderId);
    }
}
