/*
 * Base for storage snapshots. The constructor copies a Disk's sizes, flags and id into read-only
 * properties and derives the connected, mounted and failed states from its status. The database
 * flag is supplied separately by the caller.
 */
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal abstract class Storage : IStorage
    {
        protected Storage(Disk disk, bool isDatabaseOk)
        {
            FreeSizeInKB = disk.FreeSize;
            // A Failed status counts as connected but not mounted, since only NotAvailable clears
            // IsConnected and only Available sets IsMounted.
            IsConnected = disk.Status != DiskStatus.NotAvailable;
            IsDatabaseOk = isDatabaseOk;
            IsMounted = disk.Status == DiskStatus.Available;
            IsStorageFull = disk.IsDiskFull;
            IsStorageLocked = disk.IsDiskLocked;
            IsStorageReadOnly = disk.IsDiskReadOnly;
            IsFailed = disk.Status == DiskStatus.Failed;
            TotalSizeInKB = disk.TotalSize;
            VapixDiskId = disk.Id;
        }

        public string VapixDiskId { get; }

        public long TotalSizeInKB { get; }

        public long FreeSizeInKB { get; }

        public bool IsMounted { get; }

        public bool IsConnected { get; }

        public bool IsStorageFull { get; }

        public bool IsStorageLocked { get; }

        public bool IsStorageReadOnly { get; }

        public bool IsDatabaseOk { get; }

        public bool IsFailed { get; }
    }
}
