/*
 * Cache contract that maps a device's disks, found by serial number, to their DiskCapabilities in
 * a read-only dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal interface IDiskCapabilitiesCache
    {
        Task<IReadOnlyDictionary<Disk, DiskCapabilities>> GetDiskCapabilitiesAsync(string serialNumber);
    }
}
