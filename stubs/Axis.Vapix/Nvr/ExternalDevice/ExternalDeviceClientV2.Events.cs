// Stand-in for the maker's Axis.Vapix recorder external device API (version 2): keeps the events
// state in the same simulated recorder parameter (Events.<serial>.Enabled) the older events API sets.
namespace Axis.Vapix.Nvr.ExternalDevice
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr.Event;

    public partial class ExternalDeviceClientV2
    {
        public Task SetEventsEnabledStateAsync(VapixDevice device, string id, bool enabled, CancellationToken ct)
        {
            var client = new EventsEnabledClient();
            return enabled ? client.SetEventsEnabledAsync(device, id, ct) : client.SetEventsDisabledAsync(device, id, ct);
        }
    }
}
