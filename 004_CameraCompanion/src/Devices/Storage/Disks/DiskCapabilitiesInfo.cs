using System.Collections.Generic;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Disks
{
    /// <summary>
    /// The disks of one device with their capabilities, and whether they were read from the device
    /// (false for the empty default).
    /// </summary>
    internal class DiskCapabilitiesInfo
    {
        public DiskCapabilitiesInfo(IReadOnlyDictionary<Disk, DiskCapabilities> diskCapabilities, bool successfullyRetrievedDisks)
        {
            DiskCapabilities = diskCapabilities;
            SuccessfullyRetrievedDisks = successfullyRetrievedDisks;
        }

        public IReadOnlyDictionary<Disk, DiskCapabilities> DiskCapabilities { get; }

        public IEnumerable<Disk> Disks => DiskCapabilities.Keys;

        public bool SuccessfullyRetrievedDisks { get; }
    }
}
