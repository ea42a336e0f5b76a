using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;
using JetBrains.Annotations;

namespace CameraCompanion.Sites.PelleTro.Private
{
    /// <summary>
    ///     Information about a new user to add.
    /// </summary>
    internal class AddNorraRiaUserInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AddNorraRiaUserInfo" /> class.
        /// </summary>
        /// <param name="email">Email for this user.</param>
        /// <param name="accessLevel">The user access level.</param>
        /// <param name="isPending">A value indicating whether this user is pending acceptance.</param>
        /// <param name="hid">The HID.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="lastName">The last name.</param>
        public AddNorraRiaUserInfo([NotNull] string email, UserAccessLevel accessLevel, bool isPending, [NotNull] string hid, [CanBeNull] string firstName, [CanBeNull] string lastName)
        {
            // Email must contain non-whitespace text. The other strings are normalized to empty so
            // the properties are never null.
            Parameter.RequiresNotNullOrWhiteSpace(email);

            Email = email;
            AccessLevel = accessLevel;
            IsPending = isPending;
            Hid = hid ?? string.Empty;
            FirstName = firstName ?? string.Empty;
            LastName = lastName ?? string.Empty;
        }

        /// <summary>
        ///     Gets the hid for this contact.
        /// </summary>
        [NotNull]
        public string Hid { get; }

        /// <summary>
        ///     Gets the first name.
        /// </summary>
        [NotNull]
        public string FirstName { get; }

        /// <summary>
        ///     Gets the last name.
        /// </summary>
        [NotNull]
        public string LastName { get; }

        /// <summary>
        ///     Gets the email for this user.
        /// </summary>
        [NotNull]
        public string Email { get; }

        /// <summary>
        ///     Gets a value indicating whether this user is pending acceptance.
        /// </summary>
        public bool IsPending { get; }

        /// <summary>
        ///     Gets the access level.
        /// </summary>
        public UserAccessLevel AccessLevel { get; }
    }
}
