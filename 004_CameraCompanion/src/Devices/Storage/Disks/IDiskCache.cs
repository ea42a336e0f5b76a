/*
 * Cache of disk capability info keyed by serial number. RefreshAsync takes a set of cameras and a
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Disks
{
    internal interface IDiskCache
    {
        Task<DiskCapabilitiesInfo> GetDiskInfoAsync(string serialNumber);

        Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct);
    }
}
