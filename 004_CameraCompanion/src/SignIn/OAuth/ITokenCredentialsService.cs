/*
 * Keeps two separate sets of OAuth token credentials, a stored set and a runtime set. Each set has
 * its own presence check and its own get, store and remove calls.
 */
using Axis.Web.OAuth;

namespace CameraCompanion.SignIn.OAuth
{
    public interface ITokenCredentialsService
    {
        bool HasCredentials { get; }

        bool HasRuntimeCredentials { get; }

        TokenCredentials GetCredentials();

        TokenCredentials GetRuntimeCredentials();

        void StoreCredentials(TokenCredentials tokenCredentials);

        void StoreRuntimeCredentials(TokenCredentials tokenCredentials);

        void RemoveCredentials();

        void RemoveRuntimeCredentials();
    }
}
