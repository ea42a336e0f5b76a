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
    }
}
