// Stand-in for the maker's Axis.Vapix network-settings API: how an interface gets its address.
namespace Axis.Vapix.NetworkSettings.Types
{
    public enum IpAddressConfigurationModeType
    {
        Static,
        Dhcp,
    }
}
