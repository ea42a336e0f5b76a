using System;
using Axis.Vapix.Disks;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// Turns a storage's state flags into the status text shown to the user; the first problem found wins.
    /// </summary>
    internal static class StorageStatusTextConverter
    {
        internal static string GetStatusText(IStorage storage)
        {
            if (!storage.IsConnected)
            {
                return Resources.StorageDialogViewModel_StatusDiskNotAvailable;
            }

            if (storage.IsFailed)
            {
                return Resources.StorageDialogViewModel_DiskStatusFailed;
            }

            if (!storage.IsMounted)
            {
                return Resources.StorageDialogViewModel_DiskStatusConnected;
            }

            if (storage.IsStorageFull)
            {
                return Resources.StorageDialogViewModel_StatusDiskFull;
            }

            if (storage.IsStorageLocked)
            {
                return Resources.StorageDialogViewModel_StatusDiskLocked;
            }

            if (storage.IsStorageReadOnly)
            {
                return Resources.StorageDialogViewModel_StatusDiskReadOnly;
            }

            return storage.IsDatabaseOk ? Resources.StorageDialogViewModel_DiskStatusOk : Resources.StorageDialogViewModel_StatusDiskDatabaseError;
        }

        /// <summary>
        /// The same order of checks, read from the configuration's disk; a configuration without
        /// a disk is not available.
        /// </summary>
        internal static string GetStatusText(StorageConfiguration storageConfiguration)
        {
            var disk = storageConfiguration.Disk;
            if (disk == null || disk.Status == DiskStatus.Unavailable)
            {
                return Resources.StorageDialogViewModel_StatusDiskNotAvailable;
            }

            if (disk.Status == DiskStatus.Failed)
            {
                return Resources.StorageDialogViewModel_DiskStatusFailed;
            }

            // A share disk reports OK where a card reports mounted; both are in use.
            if (disk.Status != DiskStatus.Mounted && disk.Status != DiskStatus.Ok)
            {
                return Resources.StorageDialogViewModel_DiskStatusConnected;
            }

            if (disk.IsDiskFull)
            {
                return Resources.StorageDialogViewModel_StatusDiskFull;
            }

            if (disk.IsDiskLocked)
            {
                return Resources.StorageDialogViewModel_StatusDiskLocked;
            }

            if (disk.IsDiskReadOnly)
            {
                return Resources.StorageDialogViewModel_StatusDiskReadOnly;
            }

            return storageConfiguration.HasDatabaseError ? Resources.StorageDialogViewModel_StatusDiskDatabaseError : Resources.StorageDialogViewModel_DiskStatusOk;
        }

        /// <summary>
        /// A size in GB (callers divide KB by 1,000,000), shown in TB from 1000 GB on.
        /// </summary>
        internal static string FormatStorageSize(long sizeInGB)
        {
            return sizeInGB >= 1000
                ? Resources.StorageDialog_StorageSizeTB.FormatUI(sizeInGB / 1000.0)
                : Resources.StorageDialog_StorageSizeGB.FormatUI(sizeInGB);
        }
    }
}
