/*
 * Fixes the cache key to CameraId for camera-scoped caches.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class CameraCacheBase<T> : CacheBase<CameraId, T>, ICameraCache
    {
    }
}
