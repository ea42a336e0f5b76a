/*
 * Gathers the IPv6 CGI paths, the reply element names and the fixed parameter sets for turning
 * IPv6 on or off.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    using System.Collections.Generic;

    internal class NvrIpv6Constants
    {
        //// Get cgi
        public const string GetIpv6AddressCgiPath = "/axis-cgi/nvr/network/getipv6config.cgi";

        public const string SetIpv6CgiPath = "/axis-cgi/nvr/network/setipv6config.cgi";

        //// Get Result

        public const string LinkLocalIpv6AddressElement = "LinkLocalIpv6Address";

        public const string LinkLocalIpv6EnabledElement = "Enabled";
        
        /// <summary>
        /// Shared by the enable parameters and by the parser, which compares the Enabled element
        /// against it.
        /// </summary>
        public const string Yes = "yes";
        
        private const string Enabled = "enabled";

        private const string No = "no";

        /// <summary>
        /// Both dictionaries are created once and shared by every request; they differ only in the
        /// value sent for enabled.
        /// </summary>
        public static IReadOnlyDictionary<string, string> GetEnableIpv6Parameters { get; } = new Dictionary<string, string>
        {
            { Enabled, Yes }
        };

        public static IReadOnlyDictionary<string, string> GetDisableIpv6Parameters { get; } = new Dictionary<string, string>
        {
            { Enabled, No }
        };
    }
}
