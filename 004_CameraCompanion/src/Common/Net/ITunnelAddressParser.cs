/*
 * Try-parses a tunnel address or a device serial from an address string.
 */
namespace CameraCompanion.Common.Net
{
	public interface ITunnelAddressParser
	{
		bool TryGetAddress(string address, out string tunnelAddress);
		bool TryGetDeviceSerial(string address, out string deviceSerial);
	}
}
