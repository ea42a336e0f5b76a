/*
 * Relative paths and JSON body templates for user, invite and collaborator endpoints.
 */
namespace NorraRia.Inventory.Users.Private
{
    /// <summary>
    ///     Constants describing api paths and request bodies related to users
    /// </summary>
    internal static class UsersApiConstants
    {
        // Request bodies
        public const string InviteUserPayload = "{{\"email\": \"{0}\"}}";
        /// <summary>
        /// Doubled braces are string.Format escapes, so string.Format(GrantUserAccessPayload, "x")
        /// yields {"hid": "x"}.
        /// </summary>
        public const string GrantUserAccessPayload = "{{\"hid\": \"{0}\"}}";

        // GET requests -------------------------------------------------------------
        public const string GetUsersCollaboratorsWithAccessToFolderPath = "/folders/{0}/collaborators";
        public const string GrantUserAccessPath = "/folders/{0}/collaborators";
        /// <summary>
        /// {0} is the folder id and {1} the user's H-id, in the order RestrictAccessRequest takes
        /// them.
        /// </summary>
        public const string RestrictAccessPath = "/folders/{0}/collaborators/{1}";
        public const string InviteUserPath = "/folders/{0}/invites";
        public const string GetCurrentUserPath = "/users/self";
        public const string GetCollaboratorsPath = "/users/self/collaborators";
        public const string GetContactsPath = "/users/self/contacts";
        public const string RemovePendingInvitationsPath = "/users/self/collaborators/{0}";
    }
}
