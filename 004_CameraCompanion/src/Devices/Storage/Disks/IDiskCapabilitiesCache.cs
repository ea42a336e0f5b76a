/*
 * For one serial number, returns a read-only map from each Disk to its DiskCapabilities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Disks
{
    public interface IDiskCapabilitiesCache
    {
        Task<IReadOnlyDictionary<Disk, DiskCapabilities>> GetDiskCapabilitiesAsync(string serialNumber);
    }
}
