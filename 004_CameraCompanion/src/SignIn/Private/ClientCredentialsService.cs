/*
 * Supplies the OAuth client credentials by wrapping the two fixed constants below in a new
 * ClientCredentials on every call.
 */
using Axis.Web.OAuth;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.SignIn.Private
{
    internal class ClientCredentialsService : IClientCredentialsService
    {
        private const string Identifier = "YOUR_CLIENT_ID";
        private const string Secret = "YOUR_CLIENT_SECRET";

        public ClientCredentials GetClientCredentials()
        {
            return new ClientCredentials(Identifier, Secret);
        }
    }
}
