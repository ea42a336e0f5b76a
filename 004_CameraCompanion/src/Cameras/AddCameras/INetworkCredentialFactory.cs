/*
 * Declares a factory that builds a network credential from a user name and password.
 */
using System.Net;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface INetworkCredentialFactory
    {
        NetworkCredential CreateNetworkCredential(string userName, string password);
    }
}
