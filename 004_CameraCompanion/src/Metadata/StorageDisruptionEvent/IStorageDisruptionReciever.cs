/*
 * Receives a storage state change for a device serial, together with the id of the disk it
 * concerns.
 */
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Metadata.StorageDisruptionEvent
{
    internal interface IStorageDisruptionReciever
    {
        void NotifyStorageDisruptionStateChanged(string serialNumber, StorageState storageState, string diskId);
    }
}
