// Stand-in for the maker's Axis.Vapix device API: where a device's NTP client takes its servers from.
namespace Axis.Vapix.Ntp
{
    public enum NtpServersSource
    {
        DHCP,
        Static,
    }
}
