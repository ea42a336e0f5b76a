/*
 * Returns a native image height by serial number, and also acts as a manually refreshed cache
 * plugin.
 */
using System.Threading.Tasks;
using CameraCompanion.Configuration.Caching.Manual;

namespace CameraCompanion.Devices.Cache
{
    public interface INativeImageHeightCache : IManuallyRefreshedCachePlugin
    {
        Task<int> GetNativeImageHeightAsync(string serial);
    }
}
