namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// The state of one account kind (operator or viewer) gathered over the site's cameras: on
    /// how many it exists, and whether any has a password or PTZ access.
    /// </summary>
    internal class UserAccount
    {
        public UserAccount(AccountExist exists, bool hasPassword, bool canUsePtz)
        {
            Exists = exists;
            HasPassword = hasPassword;
            CanUsePtz = canUsePtz;
        }

        public AccountExist Exists { get; }

        public bool HasPassword { get; }

        public bool CanUsePtz { get; }
    }
}
