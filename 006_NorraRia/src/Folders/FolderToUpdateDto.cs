/*
 * Payload for updating a folder's name and parent, built the same way as the create payload, so a
 * null parentId leaves ParentId null.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Folders
{
	[JsonObject]
	public class FolderToUpdateDto
	{
		public FolderToUpdateDto(string name, string parentId)
		{
			Name = name;
			ParentId = parentId == null ? null : new ReferenceDto(parentId);
		}

		[JsonProperty(Required = Required.Always)]
		public string Name { get; }

		public ReferenceDto ParentId { get; }
	}
}
