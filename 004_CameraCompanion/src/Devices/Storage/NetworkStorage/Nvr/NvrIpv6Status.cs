/*
 * Three IPv6 states for an NVR; Unknown is the default zero value.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public enum NvrIpv6Status
    {
        Unknown,
        Ipv6SupportedAndDisabled,
        Ipv6SupportedAndEnabled
    }
}
