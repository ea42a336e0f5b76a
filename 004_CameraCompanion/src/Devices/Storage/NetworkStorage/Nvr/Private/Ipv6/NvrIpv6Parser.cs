/*
 * Reads IPv6 values out of NVR reply text through the general NvrResponseParser helpers.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    internal static class NvrIpv6Parser
    {
        public static string ParseIpv6LinkLocalAddressElementFromGetIpv6AddressResponse(string response)
        {
            var doc = NvrResponseParser.GetDocumentRoot(response);

            return NvrResponseParser.GetKeyValueAsString(doc, NvrIpv6Constants.LinkLocalIpv6AddressElement);
        }
        
        public static bool ParseEnabledElementFromGetIpv6AddressResponse(string response)
        {
            var doc = NvrResponseParser.GetDocumentRoot(response);

            // String equality here is exact and case sensitive, so Yes, or any text other than
            // yes, gives false.
            return NvrResponseParser.GetKeyValueAsString(doc, NvrIpv6Constants.LinkLocalIpv6EnabledElement) == NvrIpv6Constants.Yes;
        }

        public static bool ParseEnableIpv6AddressResponse(string response)
        {
            // True only when the general reply status is None.
            return NvrResponseParser.ParseGeneralResponse(response) == NvrResponseStatus.None;
        }
    }
}
