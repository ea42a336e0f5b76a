// Stand-in for the maker's Axis.Vapix crash-debug API: the crash report of a simulated device
// (admin rights needed), answered when the simulated device crashes (SimulatedCrashes.Crash) and
// written from its state since the device does not run real software.
namespace Axis.Vapix.CrashDebug
{
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public interface IDebugClient
    {
        Task<Stream> GetCrashDumpAsync(VapixDevice device, CancellationToken ct);
    }

    public class DebugClient : IDebugClient
    {
        public async Task<Stream> GetCrashDumpAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            await SimulatedCrashes.WaitAsync(simulated.SerialNumber, ct).ConfigureAwait(false);
            var text = $"Serial number: {simulated.SerialNumber}\nModel: {simulated.Model}\nFirmware: {simulated.Firmware}\nRestarts: {simulated.RestartCount}\nCrash recorded.\n";
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }
    }
}
