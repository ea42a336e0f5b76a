/*
 * Maps agent connectivity to JSON strings. Unknown has no EnumMember value, so it round-trips
 * under its own name.
 */
using NorraRia.Inventory.Devices.Private;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorraRia.Inventory.Devices
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NetworkStatus
    {
        Unknown,

        [EnumMember(Value = NetworkStatusConstants.Disconnected)]
        Disconnected,

        [EnumMember(Value = NetworkStatusConstants.Connected)]
        Connected
    }
}
