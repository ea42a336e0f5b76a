// Stand-in for the maker's Axis.Web OAuth library: the program's OAuth client identity.
namespace Axis.Web.OAuth
{
    public class ClientCredentials
    {
        public ClientCredentials(string identifier, string secret)
        {
            Identifier = identifier;
            Secret = secret;
        }

        public string Identifier { get; }

        public string Secret { get; }
    }
}
