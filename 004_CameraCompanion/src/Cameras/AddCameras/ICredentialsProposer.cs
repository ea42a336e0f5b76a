/*
 * Builds a list of credentials to try from one password, optionally adding a default password.
 */
using System.Collections.Generic;
using System.Net;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface ICredentialsProposer
    {
        IList<NetworkCredential> CreateSuggestedCredentials(string password, bool includeDefaultPassword);
    }
}
