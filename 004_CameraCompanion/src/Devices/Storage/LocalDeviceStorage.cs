/*
 * Storage on a camera SD card; the constructor accepts only disks that report being an SD card.
 */
using Axis.Vapix.Disks;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage;

internal class LocalDeviceStorage : StorageBase
{
    public LocalDeviceStorage(Disk disk, bool isDatabaseOk)
        : base(disk, isDatabaseOk)
    {
        Parameter.Requires(disk.IsSDCard);
    }
}
