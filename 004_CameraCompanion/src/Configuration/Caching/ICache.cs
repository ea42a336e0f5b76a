/*
 * Declares per-camera cache control: remove a camera's cached value, set it to default, or
 * invalidate it.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICache
    {
        void RemoveCachedValue(CameraId cameraId);
        void SetDefaultCacheValue(CameraId cameraId);
        void InvalidateCachedValue(CameraId cameraId);
    }
}
