/*
 * Holds a user's id, email and names; the object cannot be changed after construction.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.NorraRia.Users
{
	public class CurrentUser
	{
		public CurrentUser(string hid, string email, string firstName, string lastName)
		{
			// Hid and email must not be null or whitespace. First and last names may be null and
			// are stored as empty strings.
			Parameter.RequiresNotNullOrWhiteSpace(hid);
			Parameter.RequiresNotNullOrWhiteSpace(email);

			Hid = hid;
			Email = email;
			FirstName = firstName ?? string.Empty;
			LastName = lastName ?? string.Empty;
		}

		public string Hid { get; }
		public string Email { get; }
		public string FirstName { get; }
		public string LastName { get; }
		public string Language { get; }
		public string Country { get; }
		public string Company { get; }
	}
}
