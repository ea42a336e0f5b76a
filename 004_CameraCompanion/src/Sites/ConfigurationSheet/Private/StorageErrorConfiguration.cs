/*
 * Storage configuration preset around an "SD_DISK" disk whose sizes are zero, flags false and
 * status, policy and file systems None.
 */
using Axis.Vapix.Disks;

using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class StorageErrorConfiguration : StorageConfiguration
    {
        public StorageErrorConfiguration() : base(new Disk("SD_DISK", string.Empty, 0, 0, 0, 0, CleanupPolicy.None,
            DiskStatus.None, false, false, false, DiskFileSystem.None, string.Empty, RequiredFileSystem.None, false, false), false)
        {
        }
    }
}
