// Stand-in for the maker's Axis.Vapix network-settings API: the network interfaces of a device.
namespace Axis.Vapix.NetworkSettings.Responses
{
    using System.Collections.Generic;

    public class NetworkInfoDto
    {
        public NetworkInfoDto(IEnumerable<NetworkDeviceDto> devices)
        {
            Devices = new List<NetworkDeviceDto>(devices);
        }

        public IReadOnlyList<NetworkDeviceDto> Devices { get; }
    }
}
