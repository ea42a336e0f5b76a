/*
 * Maps an NVR address to one that can be connected to. An IPv6 link-local address is replaced by
 * its cached IPv4 address if one exists, otherwise it is wrapped in brackets once, for example
 * fe80::1 becoming [fe80::1]. Any other address is returned unchanged.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Discovery;
using Common.Net;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrHostAddressResolver: INvrHostAddressResolver
    {
        private readonly INvrIpv4AddressCache nvrIpv4AddressCache;

        public NvrHostAddressResolver(INvrIpv4AddressCache nvrIpv4AddressCache)
        {
            this.nvrIpv4AddressCache = nvrIpv4AddressCache;
        }

        public async Task<string> ResolveHostAsync(string address)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);

            if (LinkLocalIdentifier.IsIpv6LinkLocalAddress(address))
            {
                var ipv4Address = await nvrIpv4AddressCache.GetIpv4AddressAsync(address);
                if (string.IsNullOrEmpty(ipv4Address))
                    return address.StartsWith("[") ? address : $"[{address}]";

                return ipv4Address;
            }

            return address;
        }
    }
}
