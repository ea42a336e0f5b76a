// Stand-in for the maker's Axis.Vapix recorder discovery API: answers from the simulated recorder,
// whose switch ports have nothing plugged in (as the network settings stand-in reports them).
namespace Axis.Vapix.Nvr.Discovery
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class DiscoveryClient : IDiscoveryClient
    {
        public async Task<IEnumerable<DiscoveredDevice>> GetDiscoveredDevicesAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            return new List<DiscoveredDevice>();
        }
    }
}
