/*
 * Body for updating a device: the folder reference is required, while the name is optional and,
 * under Newtonsoft's default null handling, is written as null when omitted.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Devices.Private
{
    [JsonObject]
    internal class DeviceToUpdateDto
    {
        internal DeviceToUpdateDto(
            ReferenceDto folderId,
            string deviceName = null)
        {
            DeviceName = deviceName;
            FolderId = folderId;
        }

        [JsonProperty("name")]
        internal string DeviceName { get; }

        [JsonProperty("folder", Required = Required.Always)]
        internal ReferenceDto FolderId { get; }
    }
}
