// Stand-in for the maker's Axis.Vapix device API: names of the remote access application's
// parameters (param.cgi), as the program's requests spell them.
namespace Axis.Vapix.Parameters
{
    public static class RemoteAccess
    {
        public const string OneTimeSetup = "RemoteAccess.OneTimeSetup";
        public const string ProxyEnable = "RemoteAccess.ProxyEnable";
        public const string ProxyHost = "RemoteAccess.ProxyHost";
        public const string ProxyPort = "RemoteAccess.ProxyPort";
    }
}
