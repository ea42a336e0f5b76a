// Stand-in for the maker's Axis.Vapix recorder info API: facts of the simulated recorder.
namespace Axis.Vapix.Nvr.Info
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class InfoClient : IInfoClient
    {
        public async Task<NvrCapabilities> GetCapabilitiesAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            return new NvrCapabilities(SimulatedRecorder.PortCount, SimulatedRecorder.CapacityInMB);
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
