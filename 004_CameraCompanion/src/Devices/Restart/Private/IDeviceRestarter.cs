/*
 * Declares an internal asynchronous, cancellable restart operation for a device.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Restart.Private
{
    internal interface IDeviceRestarter
    {
        Task RestartAsync(Device device, CancellationToken ct);
    }
}
