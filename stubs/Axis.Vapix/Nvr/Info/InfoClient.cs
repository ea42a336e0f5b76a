// Stand-in for the maker's Axis.Vapix recorder info API: facts of the simulated recorder (its PoE
// ports, and the capacity of its mounted disks, given in KB).
namespace Axis.Vapix.Nvr.Info
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class InfoClient : IInfoClient
    {
        public async Task<NvrCapabilities> GetCapabilitiesAsync(VapixDevice device, CancellationToken ct)
        {
            var disks = Disks.SimulatedDisks.Of(Recorder(device)).Where(d => d.Status == Disks.DiskStatus.Mounted);
            return new NvrCapabilities(SimulatedRecorder.PortCount, (int)(disks.Sum(d => d.TotalSize) / 1024));
        }

        public async Task<string> GetHardwareIdAsync(VapixDevice device, CancellationToken ct) => Recorder(device).HardwareId;

        public async Task<string> GetFirmwareVersionAsync(VapixDevice device, CancellationToken ct) => Recorder(device).Firmware;

        public async Task<string> GetSerialAsync(VapixDevice device, CancellationToken ct) => Recorder(device).SerialNumber;

        private static SimulatedDevice Recorder(VapixDevice device)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            return SimulatedDevices.Reach(device);
        }
    }
}
