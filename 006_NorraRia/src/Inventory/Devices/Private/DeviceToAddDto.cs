/*
 * Body for adding a device, serialized by DeviceRequestBuilder with Newtonsoft; the JsonProperty
 * attributes let these internal properties be written, and they rename the agent and folder
 * references to "agent" and "folder".
 */
using System.Collections.Generic;
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Devices.Private
{
    [JsonObject]
    internal class DeviceToAddDto
    {
        internal DeviceToAddDto(
            string serialNumber,
            string name,
            ReferenceDto agentId,
            ReferenceDto folderId,
            IReadOnlyList<ReferenceDto> externalSystems)
        {
            SerialNumber = serialNumber;
            Name = name;
            AgentId = agentId;
            FolderId = folderId;
            ExternalSystems = externalSystems;
        }

        /// <summary>
        /// Required.Always makes Newtonsoft refuse to serialize the object when this value is null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        internal string SerialNumber { get; }

        [JsonProperty(Required = Required.Always)]
        internal string Name { get; }

        [JsonProperty("agent")]
        internal ReferenceDto AgentId { get; }

        [JsonProperty("folder")]
        internal ReferenceDto FolderId { get; }

        internal IReadOnlyList<ReferenceDto> ExternalSystems { get; }
    }
}
