using System.Collections.Generic;
using Newtonsoft.Json;
using NorraRia.Common;

#pragma warning disable 1591 // No need to document trivial constructor
namespace NorraRia.Inventory.Devices
{
    /// <summary>
    /// Data transfer objects for a device.
    /// </summary>
    [JsonObject]
    public class DeviceDto
    {
        /// <summary>
        /// Values are stored as given with no checks; when JSON is read, the Required.Always
        /// attributes enforce presence for the marked members.
        /// </summary>
        public DeviceDto(
            string id,
            string serialNumber,
            string name,
            string model,
            string deviceType,
            string address,
            string firmwareVersion,
            DeviceNetworkStatus deviceNetworkStatus,
            ReferenceDto agentId,
            ReferenceDto folderId,
            IReadOnlyList<string> externalSystemIds)
        {
            Id = id;
            SerialNumber = serialNumber;
            Name = name;
            Model = model;
            DeviceType = deviceType;
            Address = address;
            FirmwareVersion = firmwareVersion;
            DeviceNetworkStatus = deviceNetworkStatus;
            AgentId = agentId;
            FolderId = folderId;
            ExternalSystemIds = externalSystemIds;
        }

        /// <summary>
        /// Unique ID of the device.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Id { get; }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string SerialNumber { get; }

        /// <summary>
        /// User defined name of the device.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        /// <summary>
        /// Device model.
        /// </summary>
        public string Model { get; }

        /// <summary>
        /// Device type. E.g. Network Camera or Network Video Door Station.
        /// </summary>
        public string DeviceType { get; }

        /// <summary>
        /// IP address of the device.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Currently installed firmware version on the device.
        /// </summary>
        public string FirmwareVersion { get; }

        /// <summary>
        /// Network status of the device.
        /// </summary>
        public DeviceNetworkStatus DeviceNetworkStatus { get; }

        /// <summary>
        /// Unique ID of the communication agent that is managing the device.
        /// </summary>
        [JsonProperty("communicationAgent", Required = Required.Always)]
        public ReferenceDto AgentId { get; }

        /// <summary>
        /// Folder where the device is located.
        /// </summary>
        [JsonProperty("folder", Required = Required.Always)]
        public ReferenceDto FolderId { get; }

        /// <summary>
        /// Unique IDs of the external systems that the device is registered on.
        /// </summary>
        public IReadOnlyList<string> ExternalSystemIds { get; }
    }
}
