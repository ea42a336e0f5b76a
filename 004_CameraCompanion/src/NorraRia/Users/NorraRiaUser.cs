using Axis.Core.Contracts;
using JetBrains.Annotations;

namespace CameraCompanion.NorraRia.Users
{
    /// <summary>
    /// Represents user information of the currently logged in NorraRia user.
    /// </summary>
    public class NorraRiaUser
    {
        public NorraRiaUser([CanBeNull] string hid, [CanBeNull] string firstName, [CanBeNull] string lastName, [NotNull] string email, bool isPending)
        {
            // Only the email is required; a missing first or last name is stored as an empty
            // string, while a null id is kept as null.
            Parameter.RequiresNotNullOrWhiteSpace(email);

            Hid = hid;
            Email = email;
            IsPending = isPending;

            FirstName = firstName ?? string.Empty;
            LastName = lastName ?? string.Empty;
        }

        public string Hid { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }
        /// <summary>
        /// Indicates that the invitation for this use have been sent, but not yet accepted.
        /// </summary>
        public bool IsPending { get; }
    }
}
