/*
 * Wraps the NVR request for a device's disk SMART status; the return type is fully qualified
 * because this namespace shares its name.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Disk;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.Nvr.DiskSmartStatus
{
    public interface INvrDiskSmartStatusClientWrapper
    {
        /// <summary>
        /// Gets the disk SMART status.
        /// </summary>
        Task<Axis.Vapix.Nvr.Disk.DiskSmartStatus> GetDiskSmartStatusAsync(Device device, CancellationToken ct);
    }
}
