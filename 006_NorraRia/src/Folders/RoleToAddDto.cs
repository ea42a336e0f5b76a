/*
 * Payload naming a role to add; roleId is wrapped in a ReferenceDto even when it is null.
 */
using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Folders
{
	public class RoleToAddDto
	{
		public RoleToAddDto(string roleId)
		{
			RoleId = new ReferenceDto(roleId);
		}

		[JsonProperty(Required = Required.Always)]
		public ReferenceDto RoleId { get; }
	}
}
