// Stand-in for the maker's Axis.Vapix recorder external device API (version 2): whether the recorder
// forwards one external device's events.
namespace Axis.Vapix.Nvr.ExternalDevice
{
    using System.Threading;
    using System.Threading.Tasks;

    public partial interface IExternalDeviceClientV2
    {
        Task SetEventsEnabledStateAsync(VapixDevice device, string id, bool enabled, CancellationToken ct);
    }
}
