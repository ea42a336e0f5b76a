namespace CameraCompanion.SignIn.SolmeBex.UserAccount
{
    /// <summary>
    /// Account details of the signed-in user; empty when they could not be read.
    /// </summary>
    internal class UserAccountInfo
    {
        public UserAccountInfo()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }

        public UserAccountInfo(string email, string firstName, string lastName)
        {
            Email = email ?? string.Empty;
            FirstName = firstName ?? string.Empty;
            LastName = lastName ?? string.Empty;
        }

        public string Email { get; }

        public string FirstName { get; }

        public string LastName { get; }
    }
}
