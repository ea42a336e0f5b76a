// Stand-in for the maker's Axis.Web OAuth library: the access tokens this sign-in authority issued.
namespace Axis.Web.OAuth
{
    using System.Collections.Concurrent;

    public partial class OAuthService
    {
        private static readonly ConcurrentDictionary<string, bool> AccessTokens = new ConcurrentDictionary<string, bool>();

        public static bool IsIssued(string accessToken) => accessToken != null && AccessTokens.ContainsKey(accessToken);
    }
}
