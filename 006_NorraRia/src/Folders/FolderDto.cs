/*
 * Folder as read from the API: Newtonsoft.Json fills the getter-only properties through the
 * constructor, whose parameter names match them, and Id and Name must be present.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Folders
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
