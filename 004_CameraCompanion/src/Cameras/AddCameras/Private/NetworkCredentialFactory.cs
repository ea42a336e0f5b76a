/*
 * Implements the credential factory by passing the user name and password straight to a new
 * NetworkCredential.
 */
using System.Net;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class NetworkCredentialFactory : INetworkCredentialFactory
    {
        public NetworkCredential CreateNetworkCredential(string userName, string password)
        {
            return new NetworkCredential(userName, password);
        }
    }
}
