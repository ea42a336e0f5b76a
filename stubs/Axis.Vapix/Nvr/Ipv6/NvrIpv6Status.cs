// Stand-in for the maker's Axis.Vapix recorder API: whether a recorder supports and uses IPv6.
namespace Axis.Vapix.Nvr.Ipv6
{
    public enum NvrIpv6Status
    {
        Unknown,
        SupportedAndDisabled,
        SupportedAndEnabled,
        NotSupported,
    }
}
