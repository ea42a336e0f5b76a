namespace Common.NetUtilities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;

    public static class IPAddressValidator
    {
        /// <summary>
        /// The null check runs at call time, but the filter is deferred and keeps every address
        /// that is not IPv6.
        /// </summary>
        public static IEnumerable<IPAddress> FilterOutIPv6(IEnumerable<IPAddress> addresses)
        {
            if (addresses == null)
            {
                throw new ArgumentNullException(nameof(addresses));
            }
            
            return addresses.Where(address => address.AddressFamily != AddressFamily.InterNetworkV6);
        }

        public static bool IsValidIPAddress(string ipAddress)
        {
            return IsValidIPAddress(ipAddress, null);
        }

        public static bool IsValidIPAddress(IPAddress ipAddress)
        {
            return IsValidIPAddress(ipAddress, null);
        }

        /// <summary>
        /// The address string must pass the strict regex, while the mask string only needs
        /// IPAddress.TryParse. A mask that fails to parse gives false.
        /// </summary>
        public static bool IsValidIPAddress(string ipAddress, string subnetMask)
        {
            if (!TryParseIPString(ipAddress, out var address))
            {
                return false;
            }

            if (subnetMask != null)
            {
                return IPAddress.TryParse(subnetMask, out var mask) && IsValidIPAddress(address, mask);
            }

            return IsValidIPAddress(address, null);
        }

        public static bool IsValidIPAddress(IPAddress ipAddress, IPAddress subnetMask)
        {
            // Reject 0.0.0.0 and 255.255.255.255.
            if (ipAddress.Equals(IPAddress.Any) || ipAddress.Equals(IPAddress.Broadcast))
            {
                return false;
            }

            // If mask is set, make sure we aren't checking the network number or the broadcast number.
            if (subnetMask != null)
            {
                var mask = BitConverter.ToUInt32(subnetMask.GetAddressBytes(), 0);
                var ip = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);

                if (ip != (ip & mask) && ip != (ip | ~mask))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        public static bool IsValidSubnetMask(string subnetMask)
        {
            if (!IsValidIPAddress(subnetMask) || !IPAddress.TryParse(subnetMask, out var mask))
            {
                return false;
            }

            return IsValidSubnetMask(mask);
        }

        public static bool IsValidSubnetMask(IPAddress subnetMask)
        {
            if (!IsValidIPAddress(subnetMask))
            {
                return false;
            }

            var addressBytes = subnetMask.GetAddressBytes();

            // The mask must be four bytes long and start with a set bit.
            var bits = new BitArray(new[] { addressBytes[0] });
            // BitArray indexes a byte from its least significant bit, so bits[7] is the top bit.
            // IPv6 masks fail here because their 16 bytes give 128 bits.
            if ((addressBytes.Length * 8) != 32 || !bits[7])
            {
                return false;
            }

            var previousIsOne = true;
            foreach (var addressOctet in addressBytes)
            {
                bits = new BitArray(new[] { addressOctet });

                for (var i = 7; i >= 0; i--)
                {
                    // 1s can only be followed by another 1.
                    if (bits[i] && !previousIsOne)
                    {
                        return false;
                    }

                    if (!bits[i])
                    {
                        previousIsOne = false;
                    }
                }
            }

            // If we've gotten this far... It's valid!
            return true;
        }

        public static bool IsInSameSubnet(string address1, string address2, string subnetMask)
        {
            if (!IPAddress.TryParse(address1, out var parsedAddress1) ||
                !IPAddress.TryParse(address2, out var parsedAddress2) ||
                !IPAddress.TryParse(subnetMask, out var parsedSubnetMask))
            {
                return false;
            }
            return IsInSameSubnet(parsedAddress1, parsedAddress2, parsedSubnetMask);
        }

        public static bool IsInSameSubnet(IPAddress address1, IPAddress address2, IPAddress subnetMask)
        {
            IPAddress network1 = GetNetwork(address1, subnetMask);
            IPAddress network2 = GetNetwork(address2, subnetMask);
            return network1.Equals(network2);
        }

        private static bool TryParseIPString(string ipString, out IPAddress address)
        {
            address = null;

            if (string.IsNullOrEmpty(ipString))
            {
                return false;
            }

            var regex =
                new Regex(
                    @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");

            return regex.IsMatch(ipString) && IPAddress.TryParse(ipString, out address);
        }

        private static IPAddress GetNetwork(IPAddress address, IPAddress subnetMask)
        {
            var ipAdressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            // Each result byte is the address byte ANDed with the mask byte, which yields the
            // network address.
            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }

            return new IPAddress(broadcastAddress);
        }
    }
}
