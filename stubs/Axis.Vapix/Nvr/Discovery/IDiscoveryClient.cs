// Stand-in for the maker's Axis.Vapix recorder discovery API: devices the recorder sees on its interfaces.
namespace Axis.Vapix.Nvr.Discovery
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDiscoveryClient
    {
        Task<IEnumerable<DiscoveredDevice>> GetDiscoveredDevicesAsync(VapixDevice device, CancellationToken ct);
    }

    public class DiscoveredDevice
    {
        public DiscoveredDevice(string macAddress, string interfaceType)
        {
            MacAddress = macAddress;
            InterfaceType = interfaceType;
        }

        public string MacAddress { get; }

        /// <summary>The interface the device was seen on, e.g. "SWITCH_3" for switch port 3.</summary>
        public string InterfaceType { get; }
    }
}
