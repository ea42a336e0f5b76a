/*
 * Relative API paths for communication agent endpoints, grouped by HTTP method. {0} and {1} are
 * format placeholders of the kind IUriHelper.BuildEncodedUrl fills with escaped values.
 */
namespace NorraRia.Communication.CommunicationAgents.Private
{
    /// <summary>
    ///     Constant representing values for agents
    /// </summary>
    internal static class AgentApiConstants
    {
        #region ------------------------------- Properties --------------------------------

        internal const string Agent = "agent";
        
        #endregion
        
        #region ------------------------------- Constants ---------------------------------

        // POST requests ----------------------------------------------------------------------
        internal const string ClaimAgentPath = "/communicationagents/claim";
        /// <summary>
        /// BuildSetDefaultCredentialsRequest receives an agent token rather than an agent id, so
        /// the token is the only identifying value available for {0}.
        /// </summary>
        internal const string SetDefaultCredentialsPath = "/communicationagents/{0}/credentials";

        // DELETE requests ---------------------------------------------------------------------
        internal const string RemoveAgentPath = "/communicationagents/{0}";

        // PATCH requests ---------------------------------------------------------------------
        internal const string SetDeviceCredentialsPath = "/communicationagents/{0}/devices/{1}/credentials";
        
        // GET requests -----------------------------------------------------------------------
        internal const string GetAllAgentsInFolderPath = "/folders/{0}/communicationagents";

        #endregion
    }
}
