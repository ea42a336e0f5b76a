/*
 * User as returned in a folder's collaborator list: the five user fields go to UserResponseDto,
 * and Roles adds a list of RoleDto.
 */
using NorraRia.Folders;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NorraRia.Users
{
	[JsonObject]
	public class CollaboratorResponseDto : UserResponseDto
	{
		public CollaboratorResponseDto(string hid, string email, string firstName, string lastName, bool isPending, IList<RoleDto> roles)
			: base(hid, email, firstName, lastName, isPending)
		{
			Roles = roles;
		}

		public IList<RoleDto> Roles { get; }
	}
}
