// Stand-in for the maker's Axis.Vapix recorder PoE API: ports 1..8 of the simulated recorder;
// switching a port off and on again counts as one power cycle of that port.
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
            var ports = Enumerable.Range(0, SimulatedRecorder.PortCount)
                .Select(i => new PortStatus((uint)i + 1, recorder.PortPower[i], recorder.PortPower[i] ? "Delivering power" : "Disabled", string.Empty, 15.4))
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
