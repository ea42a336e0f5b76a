/*
 * Reports the disk health of a recorder Device as a DiskHealthStatus.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Disks
{
    internal interface IDiskHealthService
    {
        Task<DiskHealthStatus> GetNvrDiskHealthAsync(Device device, CancellationToken ct);
    }
}
