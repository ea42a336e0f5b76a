/*
 * Declares the source of the application's OAuth client credentials.
 */
using Axis.Web.OAuth;

namespace CameraCompanion.SignIn.SolmeBex.OAuth {
    public interface IClientCredentialsService {
        ClientCredentials GetClientCredentials();
    }
}
