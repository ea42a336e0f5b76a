// Stand-in for the maker's Axis.Web OAuth library: the request token of an OAuth 1.0a sign-in.
namespace Axis.Web.OAuth
{
    public class TemporaryCredentials
    {
        public TemporaryCredentials(string token, string secret)
        {
            Token = token;
            Secret = secret;
        }

        public string Token { get; }

        public string Secret { get; }
    }
}
