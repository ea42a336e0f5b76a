/*
 * Immutable folder as the service returns it. The folder parser deserializes it, and a missing or
 * null Id or Name makes that deserialization fail.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Folders
{
    [JsonObject]
    public class FolderDto
    {
        public FolderDto(string id, string name, ReferenceDto parent)
        {
            Id = id;
            Name = name;
            Parent = parent;
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        public ReferenceDto Parent { get; }
    }
}
