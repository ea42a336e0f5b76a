/*
 * Mounts the disk of a given device, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Disks
{
    internal interface IDiskService
    {
        Task MountDiskAsync(Device device, CancellationToken ct);
    }
}
