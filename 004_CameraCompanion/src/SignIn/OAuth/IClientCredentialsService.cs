/*
 * Supplies the OAuth client credentials that the application presents.
 */
using Axis.Web.OAuth;

namespace CameraCompanion.SignIn.OAuth
{
    public interface IClientCredentialsService
    {
        ClientCredentials GetClientCredentials();
    }
}
