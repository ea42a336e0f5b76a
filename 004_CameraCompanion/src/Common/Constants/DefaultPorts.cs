/*
 * Holds default HTTP and HTTPS ports. The gateway pair are int, while the standard pair are uint.
 */
namespace CameraCompanion.Common.Constants
{
    public static class DefaultPorts
    {
        public const uint Http = 80;
        public const uint Https = 443;
        public const int HttpGatewayPort = 8080;
        public const int HttpsGatewayPort = 8443;
    }
}
