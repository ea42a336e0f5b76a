// Stand-in for the maker's Axis.Web OAuth library: an access token and its secret.
namespace Axis.Web.OAuth
{
    public class OAuthCredentials
    {
        public OAuthCredentials(string token, string secret)
        {
            Token = token;
            Secret = secret;
        }

        public string Token { get; }

        public string Secret { get; }
    }
}
