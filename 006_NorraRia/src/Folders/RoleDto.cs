/*
 * Role on a folder as read from the API: Id and Name are required, and InheritedFrom stays null
 * when the JSON gives no such reference.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Folders
{
	[JsonObject]
	public class RoleDto
	{
		public RoleDto(string id, string name, ReferenceDto inheritedFrom)
		{
			Id = id;
			Name = name;
			InheritedFrom = inheritedFrom;
		}

		[JsonProperty(Required = Required.Always)]
		public string Id { get; }

		[JsonProperty(Required = Required.Always)]
		public string Name { get; }

		public ReferenceDto InheritedFrom { get; }
	}
}
