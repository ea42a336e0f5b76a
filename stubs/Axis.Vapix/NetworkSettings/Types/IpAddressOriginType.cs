// Stand-in for the maker's Axis.Vapix network-settings API: where an interface address came from.
namespace Axis.Vapix.NetworkSettings.Types
{
    public enum IpAddressOriginType
    {
        Unknown,
        Static,
        Dhcp,
        LinkLayer,
    }
}
