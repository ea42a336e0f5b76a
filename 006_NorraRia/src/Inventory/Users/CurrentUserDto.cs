/*
 * Holds a user profile read from JSON through the constructor. Only Hid and Email are required, so
 * the other five strings may stay null.
 */
using Newtonsoft.Json;

namespace NorraRia.Inventory.Users
{
    [JsonObject]
    public class CurrentUserDto
    {
        public CurrentUserDto(
            string hid,
            string email,
            string firstName,
            string lastName,
            string language,
            string country,
            string company)
        {
            Hid = hid;
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            Language = language;
            Country = country;
            Company = company;
        }

        /// <summary>
        /// Required.Always throws on a missing or null Hid, unlike UserDto, where Hid is optional.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Hid { get; }

        [JsonProperty(Required = Required.Always)]
        public string Email { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string Language { get; }

        public string Country { get; }

        public string Company { get; }
    }
}
