/*
 * Body for a create-folder request; the folder request builder serializes it to JSON.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Folders
{
    [JsonObject]
    public class FolderToCreateDto
    {
        public FolderToCreateDto(string name, string parentId)
        {
            Name = name;
            // A null parentId leaves ParentId null rather than a reference that holds null.
            ParentId = parentId == null ? null : new ReferenceDto(parentId);
        }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        public ReferenceDto ParentId { get; }
    }
}
