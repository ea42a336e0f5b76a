// Stand-in for the maker's Axis.Web OAuth library: the access token of a signed-in account.
namespace Axis.Web.OAuth
{
    public class TokenCredentials
    {
        public TokenCredentials(string token, string secret, ClientCredentials clientCredentials)
        {
            Token = token;
            Secret = secret;
            ClientCredentials = clientCredentials;
        }

        public string Token { get; }

        public string Secret { get; }

        public ClientCredentials ClientCredentials { get; }
    }
}
