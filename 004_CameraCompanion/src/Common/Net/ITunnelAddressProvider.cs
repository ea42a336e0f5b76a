/*
 * Declares building an address from a tunnel device address and a serial number.
 */
namespace CameraCompanion.Common.Net
{
    public interface ITunnelAddressProvider
    {
        string GetAddress(string tunnelDeviceAddress, string serialNumber);
    }
}
