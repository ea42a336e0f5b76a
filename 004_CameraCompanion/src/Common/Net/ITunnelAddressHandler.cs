/*
 * Declares a check for whether an address is a tunnel address. Also declares try-style lookups of
 * a tunnel address and a device serial from an address.
 */
namespace CameraCompanion.Common.Net
{
    public interface ITunnelAddressHandler
    {
        bool TryGetAddress(string address, out string tunnelAddress);

        bool TryGetDeviceSerial(string address, out string deviceSerial);

        bool IsTunnelAddress(string address);
    }
}
