// Stand-in for the maker's Axis.Vapix recorder discovery API: answers from the simulated recorder,
// listing each simulated device seeded as plugged into one of its switch ports (SwitchPorts, as the
// network settings stand-in reports them) on interface "SWITCH_<port>", with its MAC address written
// bare in upper case (ACCC8E000011), the form the program takes as the device's serial number.
namespace Axis.Vapix.Nvr.Discovery
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class DiscoveryClient : IDiscoveryClient
    {
        public async Task<IEnumerable<DiscoveredDevice>> GetDiscoveredDevicesAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            var recorder = SimulatedDevices.Reach(device);
            // Only a recorder with a switch (the Poe capability) has switch ports, as in the network settings stand-in.
            return Enumerable.Range(1, recorder.HasCapability("Poe") ? SimulatedRecorder.PortCount : 0)
                .SelectMany(p => recorder.PluggedInto(p).Select(d => new DiscoveredDevice(d.MacAddress.Replace(":", string.Empty).ToUpperInvariant(), "SWITCH_" + p)))
                .ToList();
        }
    }
}
