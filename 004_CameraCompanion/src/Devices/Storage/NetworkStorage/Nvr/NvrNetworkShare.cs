/*
 * Immutable holder for a network share path and its login. The constructor rejects null, empty or
 * whitespace-only values for all three, so every instance carries non-blank strings.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using Axis.Core.Contracts;

    public class NvrNetworkShare
    {
        public NvrNetworkShare(string sharePath, string userName, string password)
        {
            Parameter.RequiresNotNullOrWhiteSpace(sharePath);
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            Parameter.RequiresNotNullOrWhiteSpace(password);

            this.SharePath = sharePath;
            this.UserName = userName;
            this.Password = password;
        }

        public string SharePath { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
