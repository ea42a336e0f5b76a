/*
 * Maps a device's IPv6 address to its IPv4 address, using the shared cache logic of
 * NvrAddressCacheBase.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Discovery.Private
{
    [SingleInstance]
    internal class NvrIpv4AddressCache : NvrAddressCacheBase, INvrIpv4AddressCache
    {
        public Task<string> GetIpv4AddressAsync(string ipv6Address)
        {
            return GetAddressAsync(ipv6Address);
        }

        /// <summary>
        /// The key is the IPv6 address, which is why lookups take an IPv6 address.
        /// </summary>
        protected override string GetKey(DiscoveredDevice device)
        {
            return device.Ipv6Address;
        }

        protected override string GetValue(DiscoveredDevice device)
        {
            return device.Ipv4Address;
        }
    }
}
