/*
 * Keeps OAuth token credentials in two separate slots, stored and runtime. Each slot has its own
 * presence check, getter, store and remove operations.
 */
using Axis.Web.OAuth;

namespace CameraCompanion.SignIn.SolmeBex.OAuth {
    public interface ITokenCredentialsService {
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
