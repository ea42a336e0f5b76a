/*
 * Holds the path and credentials for a network share, read-only; the constructor rejects a null or
 * whitespace path, user name or password, so every instance carries all three.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NvrNetworkShareInfo
    {
        public NvrNetworkShareInfo(string sharePath, string userName, string password)
        {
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
