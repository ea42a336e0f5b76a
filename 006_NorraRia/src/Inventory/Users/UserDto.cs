/*
 * Describes a user entry read from JSON through the constructor. Email and both flags are
 * required, while Hid and the names may be absent and stay null.
 */
using Newtonsoft.Json;

namespace NorraRia.Inventory.Users
{
    [JsonObject]
    public class UserDto
    {
        public UserDto(
            string hid,
            string email,
            string firstName,
            string lastName,
            bool isRoleInherited,
            bool hasAccepted)
        {
            Hid = hid;
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            IsRoleInherited = isRoleInherited;
            HasAccepted = hasAccepted;
        }

        public string Hid { get; }

        [JsonProperty(Required = Required.Always)]
        public string Email { get; }

        public string FirstName { get; }

        public string LastName { get; }

        /// <summary>
        /// Required so that a missing flag throws rather than defaulting to false, which would look
        /// the same as a real false.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public bool IsRoleInherited { get; }

        [JsonProperty(Required = Required.Always)]
        public bool HasAccepted { get; }
    }
}
