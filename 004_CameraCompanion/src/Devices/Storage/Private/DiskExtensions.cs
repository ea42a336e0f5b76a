/*
 * Treats a disk as an assignable SD card only when it is an SD card and its status is neither
 * Unknown nor NotReady.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal static class DiskExtensions
    {
        public static bool IsAssignableSDCard(this Disk disk)
        {
            Parameter.RequiresNotNull(disk);
            return disk.IsSDCard && disk.Status != DiskStatus.Unknown && disk.Status != DiskStatus.NotReady;
        }
    }
}
