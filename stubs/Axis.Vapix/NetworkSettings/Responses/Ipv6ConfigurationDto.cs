// Stand-in for the maker's Axis.Vapix network-settings API: the IPv6 settings of an interface.
namespace Axis.Vapix.NetworkSettings.Responses
{
    using System.Collections.Generic;

    public class Ipv6ConfigurationDto
    {
        public Ipv6ConfigurationDto(bool enabled, IEnumerable<IpAddressDto> addresses)
        {
            Enabled = enabled;
            Addresses = new List<IpAddressDto>(addresses);
        }

        public bool Enabled { get; }

        public IReadOnlyList<IpAddressDto> Addresses { get; }
    }
}
