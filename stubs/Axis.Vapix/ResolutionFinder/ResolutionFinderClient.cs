// Stand-in for the maker's Axis.Vapix device API: the simulated device draws privacy masks in its
// largest image resolution (the first of Properties.Image.Resolution); a device without images
// answers with a protocol error.
namespace Axis.Vapix.ResolutionFinder
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class ResolutionFinderClient : IResolutionFinderClient
    {
        public Task<string> GetPrivacyMaskResolutionAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var resolutions = SimulatedDevices.Authorize(device).GetParameter("Properties.Image.Resolution");
            if (string.IsNullOrEmpty(resolutions))
            {
                throw new VapixProtocolException($"{device} has no image resolutions.");
            }

            return Task.FromResult(resolutions.Split(',')[0].Trim());
        }
    }
}
