namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// The operator and viewer account states of the current site.
    /// </summary>
    internal class UserAccounts
    {
        public UserAccounts(UserAccount operatorAccount, UserAccount viewerAccount)
        {
            Operator = operatorAccount;
            Viewer = viewerAccount;
        }

        public UserAccount Operator { get; }

        public UserAccount Viewer { get; }
    }
}
