/*
 * Builds and parses tunnel addresses of the form tunnel:<address>:<serial> by splitting on colons.
 * GetAddress writes that form, and the two Try methods read its second and third parts back. For
 * example, GetAddress("host", "ABC") gives "tunnel:host:ABC", which parses to "host" and "ABC".
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Axis.Core.Contracts;

namespace CameraCompanion.Common.Net.Private
{
    internal class TunnelAddressHandler : ITunnelAddressHandler, ITunnelAddressProvider
    {
        private const string TunnelPrefix = "tunnel:";
        private const char Delimiter = ':';

        public bool TryGetAddress(string address, [NotNullWhen(true)] out string? tunnelAddress)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);

            tunnelAddress = null;

            if (address.StartsWith(TunnelPrefix, StringComparison.Ordinal))
            {
                var split = address.Split(Delimiter);
                // The prefix ends in a colon, so any prefixed address splits into at least two
                // parts; for "tunnel:" alone, part 1 is empty and the method returns false.
                tunnelAddress = split[1];
            }

            return !string.IsNullOrEmpty(tunnelAddress);
        }

        public bool IsTunnelAddress(string address) => TryGetAddress(address, out _);

        public bool TryGetDeviceSerial(string address, [NotNullWhen(true)] out string? deviceSerial)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);

            deviceSerial = null;

            if (address.StartsWith(TunnelPrefix, StringComparison.Ordinal))
            {
                var split = address.Split(Delimiter);

                // An address with no serial part, such as "tunnel:host", splits into only two
                // parts and yields no serial.
                if (split.Length > 2)
                {
                    deviceSerial = split[2];
                }
            }

            return !string.IsNullOrEmpty(deviceSerial);
        }

        public string GetAddress(string tunnelDeviceAddress, string serialNumber)
            => FormattableString.Invariant($"{TunnelPrefix}{tunnelDeviceAddress}{Delimiter}{serialNumber}");
    }
}
