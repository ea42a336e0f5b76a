using System;
using System.Globalization;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Checks a manually typed camera address: a host name or IP address, optionally followed by ':' and a port
    /// from 1 to 65535. An IPv6 address with a port is written in brackets.
    /// </summary>
    internal static class AddressValidator
    {
        public static bool IsValid(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            var host = address.Trim();
            var portSeparator = host.LastIndexOf(':');
            var isBareIpv6 = host.IndexOf(':') != portSeparator && !host.StartsWith("[", StringComparison.Ordinal);
            if (portSeparator >= 0 && !isBareIpv6)
            {
                if (!int.TryParse(host.Substring(portSeparator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var port) || port < 1 || port > 65535)
                {
                    return false;
                }

                host = host.Substring(0, portSeparator);
            }

            return Uri.CheckHostName(host.Trim('[', ']')) != UriHostNameType.Unknown;
        }
    }
}
