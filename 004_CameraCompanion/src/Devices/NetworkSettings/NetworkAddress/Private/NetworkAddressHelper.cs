using System;
using System.Linq;
using System.Net;

namespace CameraCompanion.Devices.NetworkSettings.NetworkAddress.Private
{
    internal static class NetworkAddressHelper
    {
        public static string ToSubnetMask(int prefixLength)
        {
            int subnetMask = 0;
            for (int i = 31; i >= 32 - prefixLength; i--)
            {
                // Sets the top prefixLength bits; for 32 this includes bit 31, so the int goes
                // negative, which the byte conversion still handles.
                subnetMask |= 1 << i;
            }

            // GetBytes is little-endian on the supported platform, so reversing yields network
            // byte order.
            return new IPAddress(Enumerable.Reverse(BitConverter.GetBytes(subnetMask)).ToArray()).ToString();
        }
    }
}
