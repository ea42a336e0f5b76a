/*
 * User as read from the API: Hid and Email are required. Through the matching constructor
 * parameters, missing names come back null and a missing IsPending comes back false.
 */
using Newtonsoft.Json;

namespace NorraRia.Users
{
	[JsonObject]
	public class UserResponseDto
	{
		public UserResponseDto(string hid, string email, string firstName, string lastName, bool isPending)
		{
			Hid = hid;
			Email = email;
			FirstName = firstName;
			LastName = lastName;
			IsPending = isPending;
		}

		/// <summary>
		/// Gets the ID of the user account.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public string Hid { get; }

		[JsonProperty(Required = Required.Always)]
		public string Email { get; }

		public string FirstName { get; }

		public string LastName { get; }

		public bool IsPending { get; }
	}
}
