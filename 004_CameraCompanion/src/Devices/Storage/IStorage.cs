/*
 * Read-only view of one storage: its VAPIX disk id, file system, capacity, cleanup age, a set of
 * status flags and an overall StorageStatus.
 */
using CameraCompanion.Configuration.ConfigurationTasks;
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage
{
    public interface IStorage
    {
        DiskFileSystem FileSystem { get; }
        string VapixDiskId { get; }
        /// <summary>
        /// Both TotalSizeInKB and FreeSizeInKB are kilobyte counts held as long values.
        /// </summary>
        long TotalSizeInKB { get; }
        long FreeSizeInKB { get; }
        bool IsMounted { get; }
        bool IsStorageFull { get; }
        bool IsStorageLocked { get; }
        bool IsStorageReadOnly { get; }
        bool IsDatabaseOk { get; }
        bool IsConnected { get; }
        bool IsFailed { get; }
        bool IsOk { get; }
        int CleanupMaxAge { get; }
        StorageStatus StorageStatus { get; }
    }
}
