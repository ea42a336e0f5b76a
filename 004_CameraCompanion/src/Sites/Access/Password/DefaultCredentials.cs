/*
 * Fixed account names, the factory default password and user comment texts shared by the code that
 * creates, checks and compares device accounts.
 */
namespace CameraCompanion.Sites.Access.Password
{
    public static class DefaultCredentials
    {
        public static readonly string AxisUserName = "root";
        /// <summary>
        /// Compared against stored and entered passwords to spot devices still on their default
        /// password.
        /// </summary>
        public static readonly string DefaultAxisPassword = "pass";
        public static readonly string NorraRiaUserName = "NorraRiaAgent";
        public static readonly string AdminUserComment = "The admin user for Northwind Video Suite";
        public static readonly string OperatorUserComment = "The operator user for Northwind Video Suite";
        public static readonly string ViewerUserComment = "The viewer user for Northwind Video Suite";
    }
}
