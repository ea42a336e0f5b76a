// Stand-in for the maker's Axis.Vapix recorder API: turning event delivery on or off per camera.
namespace Axis.Vapix.Nvr.Event
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IEventsEnabledClient
    {
        Task SetEventsEnabledAsync(VapixDevice device, string cameraSerialNumber, CancellationToken ct);

        Task SetEventsDisabledAsync(VapixDevice device, string cameraSerialNumber, CancellationToken ct);
    }
}
