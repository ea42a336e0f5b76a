/*
 * Cache contract that returns the read-only collection of Axis.Vapix Disk entries for a device
 * serial number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage
{
    internal interface IDiskCache
    {
        Task<IReadOnlyCollection<Disk>> GetDisksAsync(string serialNumber);
    }
}
