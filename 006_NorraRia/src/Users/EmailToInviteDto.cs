/*
 * Invite payload: each role id becomes a ReferenceDto, in order, copied into a new list once at
 * construction. A null roleIds makes Select throw.
 */
using NorraRia.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NorraRia.Users
{
	[JsonObject]
	public class EmailToInviteDto
	{
		public EmailToInviteDto(string email, IEnumerable<string> roleIds)
		{
			Email = email;
			RoleIds = roleIds.Select(r => new ReferenceDto(r)).ToList();
		}

		public string Email { get; }

		public IList<ReferenceDto> RoleIds { get; }
	}
}
