// Stand-in for the maker's Axis.Vapix device API: a simulated device answers with the terms of its
// parameters LensParam.RadialDistortionX/Y/Z; a device without them does not support the request and
// answers with a protocol error.
namespace Axis.Vapix.LensParameters
{
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class LensParamClient : ILensParamClient
    {
        public Task<LensParam> GetLensParamAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            var x = simulated.GetParameter("LensParam.RadialDistortionX");
            var y = simulated.GetParameter("LensParam.RadialDistortionY");
            var z = simulated.GetParameter("LensParam.RadialDistortionZ");
            if (string.IsNullOrEmpty(x) || string.IsNullOrEmpty(y) || string.IsNullOrEmpty(z))
            {
                throw new VapixProtocolException($"{device} does not support lens parameters.");
            }

            return Task.FromResult(new LensParam(
                double.Parse(x, CultureInfo.InvariantCulture),
                double.Parse(y, CultureInfo.InvariantCulture),
                double.Parse(z, CultureInfo.InvariantCulture)));
        }
    }
}
