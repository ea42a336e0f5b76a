using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.NorraRia.Users
{
    /// <summary>
    /// Represents a collaborator user that has been assigned a role. Users that have yet to accept the invitation are also
    /// considered collaborators having the <see cref="NorraRiaUser.IsPending"/> property set to true.
    /// </summary>
    public class Collaborator : NorraRiaUser
    {
        /// <summary>
        /// Email must not be null or whitespace, as the base constructor checks; the other names
        /// may be null.
        /// </summary>
        public Collaborator(string hid, string firstName, string lastName, string email, bool isPending, UserAccessLevel accessLevel)
            : base(hid, firstName, lastName, email, isPending)
        {
            AccessLevel = accessLevel;
        }

        /// <summary>
        /// The access level assigned to this collaborator.
        /// </summary>
        public UserAccessLevel AccessLevel { get; }
    }
}
