/*
 * Holds the relative URL templates and one JSON body template for user and folder-access calls,
 * with {0} and {1} placeholders filled by string.Format.
 */
namespace NorraRia.Users.Private
{
    internal static class UsersApiConstants
    {
        /// <summary>
        /// Doubled braces become literal braces under string.Format, so hid abc yields {"hid":
        /// "abc"}.
        /// </summary>
        public const string GrantUserAccessPayload = "{{\"hid\": \"{0}\"}}";

        public const string GetUsersCollaboratorsWithAccessToFolderPath =
            "/folders/{0}/collaborators";

        public const string GrantUserAccessPath = "/folders/{0}/collaborators";
        public const string RestrictAccessPath = "/folders/{0}/collaborators/{1}";
        public const string InviteUserPath = "/folders/{0}/invites";
        public const string GetCurrentUserPath = "/users/self";
        public const string GetCollaboratorsPath = "/users/self/collaborators";
        public const string GetContactsPath = "/users/self/contacts";

        public const string RemovePendingInvitationsPath =
            "/users/self/collaborators/{0}";
    }
}
