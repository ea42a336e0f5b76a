// Stand-in for the maker's Axis.Vapix recorder info API: facts of the simulated recorder.
namespace Axis.Vapix.Nvr.Info
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class InfoClient : IInfoClient
    {
        public Task<NvrCapabilities> GetCapabilitiesAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            return Task.FromResult(new NvrCapabilities(SimulatedRecorder.PortCount, SimulatedRecorder.CapacityInMB));
        }

        public Task<string> GetHardwareIdAsync(VapixDevice device, CancellationToken ct) => Task.FromResult(Recorder(device).HardwareId);

        public Task<string> GetFirmwareVersionAsync(VapixDevice device, CancellationToken ct) => Task.FromResult(Recorder(device).Firmware);

        public Task<string> GetSerialAsync(VapixDevice device, CancellationToken ct) => Task.FromResult(Recorder(device).SerialNumber);

        private static SimulatedDevice Recorder(VapixDevice device)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            return SimulatedDevices.Reach(device);
        }
    }
}
