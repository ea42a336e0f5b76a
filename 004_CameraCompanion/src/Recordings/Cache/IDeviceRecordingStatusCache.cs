/*
 * Adds per-camera, per-disk queries to the recording cache and manually refreshed cache plugin
 * contracts: the recording status, and the oldest recording time, which may be null. It also
 * offers an asynchronous update from a storage disruption notification.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.ForceCacheRefresh;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Metadata.StorageDisruptionEvent;

namespace CameraCompanion.Recordings.Cache
{
    public interface IDeviceRecordingStatusCache : 
        IRecordingCache,
        IManuallyRefreshedCachePlugin
    {
        Task<CameraRecordingStatus> GetDiskRecordStatusAsync(CameraId cameraId, string diskId);

        Task<DateTime?> GetOldestRecordingAsync(CameraId cameraId, string diskId);

        Task UpdateAsync(StorageDisruptionNotification storageDisruptionNotification);
    }
}
