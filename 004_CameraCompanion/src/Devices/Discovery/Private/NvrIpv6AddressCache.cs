/*
 * Maps a device's IPv4 address to its IPv6 address, using the shared cache logic of
 * NvrAddressCacheBase.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Discovery.Private
{
    [SingleInstance]
    internal class NvrIpv6AddressCache : NvrAddressCacheBase, INvrIpv6AddressCache
    {
        public Task<string> GetIpv6AddressAsync(string ipv4Address)
        {
            return GetAddressAsync(ipv4Address);
        }

        /// <summary>
        /// The key is the IPv4 address, which is why lookups take an IPv4 address.
        /// </summary>
        protected override string GetKey(DiscoveredDevice device)
        {
            return device.Ipv4Address;
        }

        protected override string GetValue(DiscoveredDevice device)
        {
            return device.Ipv6Address;
        }
    }
}
