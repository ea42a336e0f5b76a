/*
 * Storage on an SD card disk; any other disk fails the requirement check in the constructor.
 */
namespace CameraCompanion.Devices.Storage.Private
{
    using Axis.Core.Contracts;
    using Axis.Vapix.Disks;

    internal class LocalStorage : Storage
    {
        public LocalStorage(Disk disk, bool isDatabaseOk)
            : base(disk, isDatabaseOk)
        {
            Parameter.Requires(disk.IsSDCard);
        }
    }
}
