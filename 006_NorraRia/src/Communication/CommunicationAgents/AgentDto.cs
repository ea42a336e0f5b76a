/*
 * Carries one agent record read from JSON. Newtonsoft builds it through the constructor, so no
 * property has a setter and values are fixed once deserialized. Id, Name and the folder reference
 * must be present. The other fields fall back to null when absent, or to Unknown for
 * NetworkStatus.
 */
using NorraRia.Common;
using NorraRia.Inventory.Devices;
using Newtonsoft.Json;

namespace NorraRia.Communication.CommunicationAgents
{
    /// <summary>
    /// Built through its constructor; Newtonsoft matches parameters by the C# property names (any
    /// case), not the JSON field names.
    /// </summary>
    [JsonObject]
    public class AgentDto
    {
        /// <summary>
        /// Newtonsoft calls this constructor because it is the only one. Parameters with no
        /// matching JSON value receive their type's default.
        /// </summary>
        public AgentDto(string id,
            string name,
            DeviceDiscoveryStatusDto deviceDiscoveryStatus,
            ReferenceDto folderId,
            NetworkStatus networkStatus,
            string ip,
            string macAddress,
            string softwareVersion,
            string hostName,
            string platform,
            string platformVersion,
            DefaultUserNameDto defaultUserName)
        {
            Id = id;
            Name = name;
            DeviceDiscoveryStatus = deviceDiscoveryStatus;
            FolderId = folderId;
            NetworkStatus = networkStatus;
            MacAddress = macAddress;
            SoftwareVersion = softwareVersion;
            HostName = hostName;
            Platform = platform;
            PlatformVersion = platformVersion;
            DefaultUserName = defaultUserName;
            Ip = ip;
        }

        /// <summary>
        /// Required.Always makes deserialization throw when Id is absent or null, so an agent is
        /// never built without one.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Id { get; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        public NetworkStatus NetworkStatus { get; }

        public string Ip { get; }

        public DeviceDiscoveryStatusDto DeviceDiscoveryStatus { get; }

        /// <summary>
        /// Read from JSON field "folder" through the constructor parameter folderId; required, so a
        /// missing folder throws.
        /// </summary>
        [JsonProperty(PropertyName = "folder", Required = Required.Always)]
        public ReferenceDto FolderId { get; }

        public string MacAddress { get; }

        public string SoftwareVersion { get; }

        public string HostName { get; }

        public string Platform { get; }

        public string PlatformVersion { get; }

        /// <summary>
        /// Read from the JSON field "defaultCredentials". It is optional, so it stays null when
        /// that field is absent.
        /// </summary>
        [JsonProperty(PropertyName = "defaultCredentials")]
        public DefaultUserNameDto DefaultUserName { get; }
    }
}
