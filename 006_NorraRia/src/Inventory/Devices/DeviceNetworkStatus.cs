using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace NorraRia.Inventory.Devices
{
    /// <summary>
    ///     Enum representing the different network status' for a device
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DeviceNetworkStatus
    {
        /// <summary>
        ///     Unknown network status
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     Device is disconnected
        /// </summary>
        [EnumMember(Value = "disconnected")]
        Disconnected = 1,

        /// <summary>
        ///     Device is connected
        /// </summary>
        [EnumMember(Value = "connected")]
        Connected = 2,

        /// <summary>
        ///     The agent to which the device is connected to is disconnected
        /// </summary>
        [EnumMember(Value = "agentDisconnected")]
        AgentDisconnected = 3,
    }
}
