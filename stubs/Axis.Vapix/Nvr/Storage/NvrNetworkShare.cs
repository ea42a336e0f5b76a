// Stand-in for the maker's Axis.Vapix recorder storage API: a share the recorder created for a camera.
namespace Axis.Vapix.Nvr.Storage
{
    public class NvrNetworkShare
    {
        public NvrNetworkShare(string sharePath, string userName, string password)
        {
            SharePath = sharePath;
            UserName = userName;
            Password = password;
        }

        public string SharePath { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
