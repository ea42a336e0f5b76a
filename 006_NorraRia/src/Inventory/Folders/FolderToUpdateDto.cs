/*
 * Body for an update-folder request, shaped like the create body; the folder request builder
 * serializes it to JSON.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Folders
{
    [JsonObject]
    public class FolderToUpdateDto
    {
        public FolderToUpdateDto(string name, string parentId)
        {
            Name = name;
            // A null parentId yields a null ParentId, not a reference that holds null.
            ParentId = parentId == null ? null : new ReferenceDto(parentId);
        }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; }

        public ReferenceDto ParentId { get; }
    }
}
