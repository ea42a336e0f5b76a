/*
 * Describes a connection to another user. Newtonsoft builds it through the constructor, so its
 * values are read-only after deserialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorraRia.Inventory.Users
{
    [JsonObject]
    public class ConnectionDto
    {
        public ConnectionDto(
            int id,
            string hid,
            string firstName,
            string lastName,
            string email, 
            Status status,
            DateTime createdAt,
            DateTime establishedAt,
            bool isCreatedByMe
            )
        {
            Id = id;
            Hid = hid;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Status = status;
            CreatedAt = createdAt;
            EstablishedAt = establishedAt;

            IsCreatedByMe = isCreatedByMe;
        }

        /// <summary>
        /// Id, Email and IsCreatedByMe are required. A missing IsCreatedByMe throws instead of
        /// silently becoming false.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public int Id { get; }

        public string Hid { get; }

        public string FirstName { get; }

        public string LastName { get; }   

        [JsonProperty(Required = Required.Always)]
        public string Email { get; }

        /// <summary>
        /// Optional; when absent it takes the default value of Status.
        /// </summary>
        public Status Status { get; }

        /// <summary>
        /// Not required: an absent timestamp leaves DateTime.MinValue, the default of the
        /// non-nullable type.
        /// </summary>
        public DateTime CreatedAt { get; }

        public DateTime EstablishedAt { get; }        

        [JsonProperty(Required = Required.Always)]
        public bool IsCreatedByMe { get; }
    }
}
