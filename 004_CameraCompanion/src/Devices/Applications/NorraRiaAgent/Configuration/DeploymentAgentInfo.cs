using System.Globalization;

using Newtonsoft.Json;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
    /// <summary>
    /// Provides API with an encapsulation of the payload 
    /// required for registration of a Deployment Agent.
    /// </summary>
    public class DeploymentAgentInfo
    {
        /// <summary>
        /// Both values come from the agent's registration response; Token is what later claims the
        /// agent into a cloud folder.
        /// </summary>
        public DeploymentAgentInfo(string token, string identity)
        {
            Token = token;
            Identity = identity;
        }

        /// <summary>
        /// Required.Always makes deserialization throw a JsonException when the field is missing,
        /// which the registering client catches and turns into null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Token { get; }

        [JsonProperty(Required = Required.Always)]
        public string Identity { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Agent token: {0}, id: {1}", Token, Identity);
        }
    }
}
