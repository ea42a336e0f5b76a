/*
 * Payload for creating a folder: Name is required, and the parent id is wrapped in a ReferenceDto
 * only when it is not null.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Folders
{
	[JsonObject]
	public class FolderToCreateDto
	{
		public FolderToCreateDto(string name, string parentId)
		{
			Name = name;
			ParentId = parentId == null ? null : new ReferenceDto(parentId);
		}

		[JsonProperty(Required = Required.Always)]
		public string Name { get; }

		public ReferenceDto ParentId { get; }
	}
}
