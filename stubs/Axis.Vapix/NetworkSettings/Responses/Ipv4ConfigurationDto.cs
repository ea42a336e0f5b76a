// Stand-in for the maker's Axis.Vapix network-settings API: the IPv4 settings of an interface.
namespace Axis.Vapix.NetworkSettings.Responses
{
    using System.Collections.Generic;
    using Axis.Vapix.NetworkSettings.Types;

    public class Ipv4ConfigurationDto
    {
        public Ipv4ConfigurationDto(IpAddressConfigurationModeType configurationMode, IEnumerable<IpAddressDto> addresses)
        {
            ConfigurationMode = configurationMode;
            Addresses = new List<IpAddressDto>(addresses);
        }

        public IpAddressConfigurationModeType ConfigurationMode { get; }

        public IReadOnlyList<IpAddressDto> Addresses { get; }
    }
}
