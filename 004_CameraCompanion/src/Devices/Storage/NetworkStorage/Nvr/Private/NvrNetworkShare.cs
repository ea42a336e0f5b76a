/*
 * Groups a share path with the user name and password for it, all set once in the constructor and
 * read-only afterwards.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrNetworkShare
    {
        public NvrNetworkShare(string sharePath, string userName, string password)
        {
            // All three values are checked for null or white space before any of them is stored.
            Parameter.RequiresNotNullOrWhiteSpace(sharePath);
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            Parameter.RequiresNotNullOrWhiteSpace(password);

            SharePath = sharePath;
            UserName = userName;
            Password = password;
        }

        public string SharePath { get; }
        public string UserName { get; }
        public string Password { get; }
    }
}
