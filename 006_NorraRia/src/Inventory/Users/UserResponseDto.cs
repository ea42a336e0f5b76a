/*
 * Immutable user entry from the users endpoints, filled through its constructor on
 * deserialization.
 */
using Newtonsoft.Json;

namespace NorraRia.Inventory.Users
{
    [JsonObject]
    public class UserResponseDto
    {
        /// <summary>
        /// Newtonsoft matches these parameter names to JSON property names, so renaming one stops
        /// that value from being read.
        /// </summary>
        public UserResponseDto(string hid, string email, string firstName, string lastName, bool isPending)
        {
            Hid = hid;
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            IsPending = isPending;
        }

        /// <summary>
        /// Hid, Email and IsPending are required; FirstName and LastName may be missing or null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Hid { get; }

        [JsonProperty(Required = Required.Always)]
        public string Email { get; }

        public string FirstName { get; }

        public string LastName { get; }

        [JsonProperty(Required = Required.Always)]
        public bool IsPending { get; }
    }
}
