// Stand-in for the Axis.Vapix parameter names of a device's IPv4 address settings (param.cgi group Network).
namespace Axis.Vapix.Parameters
{
    public static partial class Network
    {
        public const string IPAddress = "Network.IPAddress";
        public const string SubnetMask = "Network.SubnetMask";
        public const string DefaultRouter = "Network.DefaultRouter";

        public static class Routing
        {
            public const string DefaultRouter = "Network.Routing.DefaultRouter";
        }

        public static class Resolver
        {
            public const string ObtainFromDHCP = "Network.Resolver.ObtainFromDHCP";
        }
    }
}
