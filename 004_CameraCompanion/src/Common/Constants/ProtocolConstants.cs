/*
 * Holds the lowercase URI scheme names for HTTP and HTTPS.
 */
namespace CameraCompanion.Common.Constants
{
    public static class ProtocolConstants
    {
        public const string HttpProtocol = "http";
        public const string HttpsProtocol = "https";
    }
}
