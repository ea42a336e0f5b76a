// Stand-in for the maker's Axis.Vapix light control API on the simulated devices. A device has a light when its
// parameter Properties.LightControl.LightControl is "yes"; the state is kept in LightControl.L0.Enabled and
// LightControl.L0.Intensity (percent).
namespace Axis.Vapix.LightControl
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class LightControlClient : ILightControlClient
    {
        public Task TurnLightOnAsync(VapixDevice device, int lightLevel, CancellationToken ct)
        {
            var simulated = Light(device, UserGroup.Operator, ct);
            simulated.SetParameter("LightControl.L0.Intensity", Math.Max(0, Math.Min(100, lightLevel)).ToString(CultureInfo.InvariantCulture));
            simulated.SetParameter("LightControl.L0.Enabled", "yes");
            return Task.CompletedTask;
        }

        public Task TurnLightOffAsync(VapixDevice device, CancellationToken ct)
        {
            Light(device, UserGroup.Operator, ct).SetParameter("LightControl.L0.Enabled", "no");
            return Task.CompletedTask;
        }

        public Task<bool> GetIsLightOnAsync(VapixDevice device, CancellationToken ct)
            => Task.FromResult(string.Equals(Light(device, UserGroup.Viewer, ct).GetParameter("LightControl.L0.Enabled"), "yes", StringComparison.OrdinalIgnoreCase));

        private static SimulatedDevice Light(VapixDevice device, UserGroup required, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, required);
            if (!string.Equals(simulated.GetParameter("Properties.LightControl.LightControl"), "yes", StringComparison.OrdinalIgnoreCase))
            {
                throw new VapixProtocolException($"{device} has no light control.");
            }

            return simulated;
        }
    }
}
