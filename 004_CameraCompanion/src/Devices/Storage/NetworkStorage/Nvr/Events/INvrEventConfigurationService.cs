/*
 * Turns events for one camera on or off on a recorder Device, each call returning a success flag.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events
{
    public interface INvrEventConfigurationService
    {
        Task<bool> EnableEventsAsync(Device device, string cameraSerialNumber, CancellationToken ct);

        Task<bool> DisableEventsAsync(Device device, string cameraSerialNumber, CancellationToken ct);
    }
}
