using Newtonsoft.Json;
using System.Collections.Generic;

namespace NorraRia.Communication.CommunicationAgents.Private
{
    /// <summary>
    ///     Interface for parser that parses json content into responses
    /// </summary>
    internal interface IAgentResponseParser
    {
        /// <summary>
        ///     Parse claim agent content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the claimed agent or null if response is not successful
        /// </returns>
        Response<AgentClaimDto> ParseClaimAgentResponse(string content);

        /// <summary>
        ///     Parse claim device credentials content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing info regarding the result of the operation or null if response 
        ///     is not successful
        /// </returns>
        Response<SetDeviceCredentialsResultDto> ParseSetDeviceCredentialsResponse(string content);

        /// <summary>
        ///     Parse get all agents in folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of agents in the folder or null if response 
        ///     is not successful
        /// </returns>
        Response<IReadOnlyList<AgentInfoDto>> ParseGetAllAgentsInFolderResponse(string content);
    }
}
