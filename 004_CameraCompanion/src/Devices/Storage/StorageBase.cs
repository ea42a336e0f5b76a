/*
 * Base for camera storage models: takes a snapshot of disk state as read-only flags, sizes and a
 * derived status. One constructor reads all of these from a VAPIX disk. The other is for storage
 * that has no such disk: it fixes the health flags to healthy and takes the sizes, identifier,
 * connection state and status from its caller. IsOk combines the flags into one health check.
 */
using Axis.Vapix.Disks;
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Devices.Storage;

internal abstract class StorageBase : IStorage
{
    protected StorageBase(Disk disk, bool isDatabaseOk)
    {
        Parameter.RequiresNotNull(disk);

        FileSystem = disk.FileSystem;
        FreeSizeInKB = disk.FreeSize;

        // Any status other than Unavailable counts as connected, so a failed or unmounted disk is
        // still connected.
        IsConnected = disk.Status != DiskStatus.Unavailable;
        IsDatabaseOk = isDatabaseOk;
        IsMounted = disk.Status == DiskStatus.Mounted;
        IsStorageFull = disk.IsDiskFull;
        IsStorageLocked = disk.IsDiskLocked;
        IsStorageReadOnly = disk.IsDiskReadOnly;
        IsFailed = disk.Status == DiskStatus.Failed;

        TotalSizeInKB = disk.TotalSize;
        VapixDiskId = disk.Id;
        CleanupMaxAge = disk.CleanupMaxAge;
        StorageStatus = GetStorageStatus(disk);
    }

    /// <summary>
    /// Used for storage without a disk: the file system is fixed to EXT4 and the database, mount
    /// and write flags are set to healthy.
    /// </summary>
    protected StorageBase(
        long freeSizeInKb,
        long totalSizeInKb,
        int cleanupMaxAge,
        string vapixDiskId,
        bool isConnected,
        StorageStatus storageStatus
    )
    {
        FileSystem = DiskFileSystem.EXT4;
        FreeSizeInKB = freeSizeInKb;

        IsConnected = isConnected;
        IsDatabaseOk = true;
        IsMounted = true;
        IsStorageFull = false;
        IsStorageReadOnly = false;
        // IsStorageLocked is not assigned here, so it stays false.
        IsFailed = false;

        TotalSizeInKB = totalSizeInKb;
        VapixDiskId = vapixDiskId;
        CleanupMaxAge = cleanupMaxAge;
        StorageStatus = storageStatus;
    }

    public DiskFileSystem FileSystem { get; }

    public int CleanupMaxAge { get; }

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

    /// <summary>
    /// Needs every flag to be healthy. For example, a mounted, connected disk that is full gives
    /// false.
    /// </summary>
    public bool IsOk =>
        IsConnected
        && IsDatabaseOk
        && IsMounted
        && !IsFailed
        && !IsStorageFull
        && !IsStorageLocked
        && !IsStorageReadOnly;

    public StorageStatus StorageStatus { get; }

    /// <summary>
    /// Checks are tried in order: a mounted disk that is not full, locked or read-only maps to
    /// NetworkShare when it is a network share and to SDCard otherwise. Any other disk maps to its
    /// type's error status, or to Unknown if it is neither type. A failed database does not affect
    /// this result.
    /// </summary>
    private static StorageStatus GetStorageStatus(Disk disk)
    {
        if (disk.Status == DiskStatus.Mounted && !disk.IsDiskFull && !disk.IsDiskLocked && !disk.IsDiskReadOnly)
        {
            return disk.IsNetworkShare
                ? CameraCompanion.Configuration.ConfigurationTasks.StorageStatus.NetworkShare
                : CameraCompanion.Configuration.ConfigurationTasks.StorageStatus.SDCard;
        }

        if (disk.IsSDCard)
        {
            return CameraCompanion.Configuration.ConfigurationTasks.StorageStatus.SDCardError;
        }

        if (disk.IsNetworkShare)
        {
            return CameraCompanion.Configuration.ConfigurationTasks.StorageStatus.NetworkShareError;
        }

        return CameraCompanion.Configuration.ConfigurationTasks.StorageStatus.Unknown;
    }
}
