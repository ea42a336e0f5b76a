/*
 * Declares access to the current user's network credentials.
 */
using System.Net;

namespace CameraCompanion.Sites.Access {
    public interface INetworkCredentialsService {
        NetworkCredential GetCurrentUserCredentials();
    }
}
