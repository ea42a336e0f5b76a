// Stand-in for the maker's Axis.Vapix recorder PoE API: ports 1..8 of the simulated recorder, each
// enabled while its power is on; it delivers power (class 3, 15.4 W) only while it is on and a simulated
// device is seeded as plugged into it (SwitchPorts), else it is searching (0 W) or disabled (0 W).
// Switching a port off and on again counts as one power cycle of that port.
namespace Axis.Vapix.Nvr.Poe
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class PoeClient : IPoeClient
    {
        public async Task<IEnumerable<PortStatus>> GetPortStatusListAsync(VapixDevice device, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device, UserGroup.Viewer);
            var simulated = Simulation.SimulatedDevices.Reach(device);
            var ports = Enumerable.Range(0, SimulatedRecorder.PortCount)
                .Select(i => (On: recorder.PortPower[i], Powered: recorder.PortPower[i] && simulated.PluggedInto(i + 1).Any()))
                .Select((p, i) => new PortStatus((uint)i + 1, p.On, p.Powered ? "Delivering power" : p.On ? "Searching" : "Disabled", string.Empty, p.Powered ? 15.4 : 0))
                .ToList();
            return ports;
        }

        public async Task SetPortModeAsync(VapixDevice device, uint port, bool mode, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (port < 1 || port > SimulatedRecorder.PortCount)
            {
                throw new VapixProtocolException($"{device} has no port {port}.");
            }

            if (mode && !recorder.PortPower[port - 1])
            {
                recorder.PortCycles[port - 1]++;
            }

            recorder.PortPower[port - 1] = mode;
            return;
        }
    }
}
