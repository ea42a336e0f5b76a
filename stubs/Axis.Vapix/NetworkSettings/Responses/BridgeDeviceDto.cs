// Stand-in for the maker's Axis.Vapix network-settings API: a bridge interface with its IPv4 and IPv6 settings.
namespace Axis.Vapix.NetworkSettings.Responses
{
    public class BridgeDeviceDto : NetworkDeviceDto
    {
        public BridgeDeviceDto(string name, Ipv4ConfigurationDto ipv4, Ipv6ConfigurationDto ipv6) : base(name)
        {
            Ipv4 = ipv4;
            Ipv6 = ipv6;
        }

        public Ipv4ConfigurationDto Ipv4 { get; }

        /// <summary>Null when the interface has no IPv6 support.</summary>
        public Ipv6ConfigurationDto Ipv6 { get; }
    }
}
