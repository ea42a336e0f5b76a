// Stand-in for the maker's Axis.Vapix recorder API: a simulated recorder keeps, per camera serial
// number, whether it forwards that camera's events (Events.<serial>.Enabled); only recorders answer.
namespace Axis.Vapix.Nvr.Event
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class EventsEnabledClient : IEventsEnabledClient
    {
        public Task SetEventsEnabledAsync(VapixDevice device, string cameraSerialNumber, CancellationToken ct) => Set(device, cameraSerialNumber, "yes", ct);

        public Task SetEventsDisabledAsync(VapixDevice device, string cameraSerialNumber, CancellationToken ct) => Set(device, cameraSerialNumber, "no", ct);

        private static Task Set(VapixDevice device, string cameraSerialNumber, string value, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var recorder = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!recorder.HasCapability("Storage"))
            {
                throw new VapixProtocolException($"{device} is no recorder.");
            }

            recorder.SetParameter($"Events.{cameraSerialNumber}.Enabled", value);
            return Task.CompletedTask;
        }
    }
}
