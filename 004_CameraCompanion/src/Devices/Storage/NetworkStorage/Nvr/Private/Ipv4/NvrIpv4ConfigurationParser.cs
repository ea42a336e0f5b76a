/*
 * Parses an NVR response into NvrIpv4Configuration: the IpAddress value as a string, and DHCP
 * enabled only when the Dhcp value equals "yes" ignoring case; any other value means disabled.
 */
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv4
{
    internal static class NvrIpv4ConfigurationParser
    {
        private const string IpAddressName = "IpAddress";
        private const string DhcpKeyName = "Dhcp";
        private const string DhcpEnabledValue = "yes";

        internal static NvrIpv4Configuration ParseResponse(string response)
        {
            var ipAddress = NvrResponseParser.GetKeyValueAsString(NvrResponseParser.GetDocumentRoot(response), IpAddressName);
            // The document root is parsed again from the response text for this second key.
            var isDhcp = NvrResponseParser.GetKeyValueAsString(NvrResponseParser.GetDocumentRoot(response), DhcpKeyName).EqualsIgnoreCase(DhcpEnabledValue);

            return new NvrIpv4Configuration(ipAddress, isDhcp);
        }
    }
}
