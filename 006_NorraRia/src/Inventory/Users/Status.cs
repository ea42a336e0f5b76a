using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorraRia.Inventory.Users
{
    /// <summary>
    ///     Enum representing the values for the status property of users.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Status
    {
        /// <summary>
        ///     Unknown status
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     The user has been invited but has not yet accepted the invitation
        /// </summary>
        Pending = 1,

        /// <summary>
        ///     The user has been deleted
        /// </summary>
        Deleted = 2,

        /// <summary>
        ///     The user is active
        /// </summary>
        Active = 3,

        /// <summary>
        ///     The user has declined to accept the invitation
        /// </summary>
        Declined = 4
    }
}
