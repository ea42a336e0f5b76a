// Stand-in for the maker's Axis.Web OAuth library: the access tokens this sign-in authority issued,
// recognised by their keyed hash (SignInTokens), so a stored token stays valid after a restart.
namespace Axis.Web.OAuth
{
    public partial class OAuthService
    {
        public static bool IsIssued(string accessToken) => AccountOf(accessToken) != null;

        /// <summary>The e-mail of the account an access token was issued for, or null for a token not issued here.</summary>
        public static string AccountOf(string accessToken) => SignInTokens.Read("access", accessToken)?[0];
    }
}
