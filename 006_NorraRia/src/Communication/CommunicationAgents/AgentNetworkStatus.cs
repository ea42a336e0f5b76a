using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace NorraRia.Communication.CommunicationAgents
{
    /// <summary>
    ///     Enum representing the network status of an agent
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AgentNetworkStatus
    {
        ///<summary>
        ///     Unknown network status
        ///</summary>
        Unknown = 0,

        ///<summary>
        ///     The agent is disconnected
        ///</summary>
        [EnumMember(Value = "disconnected")]
        Disconnected = 1,

        ///<summary>
        ///     The agent is connected
        ///</summary>
        [EnumMember(Value = "connected")]
        Connected = 2
    }
}
