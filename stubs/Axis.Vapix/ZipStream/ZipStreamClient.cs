// Stand-in for the maker's Axis.Vapix zipstream API on the simulated devices: a device supports zipstream
// when its parameter Properties.ZipStream.ZipStream is "yes".
namespace Axis.Vapix.ZipStream
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class ZipStreamClient : IZipStreamClient
    {
        public Task<bool> IsZipStreamSupportedAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, userGroup);
            return Task.FromResult(string.Equals(simulated.GetParameter("Properties.ZipStream.ZipStream"), "yes", StringComparison.OrdinalIgnoreCase));
        }
    }
}
