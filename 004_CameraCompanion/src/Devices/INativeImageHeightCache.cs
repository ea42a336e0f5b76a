/*
 * Manually refreshed cache that returns a camera's native image height as an integer, keyed by
 * serial number.
 */
using System.Threading.Tasks;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices
{
    public interface INativeImageHeightCache : IManuallyRefreshedCache
    {
        Task<int> GetNativeImageHeightAsync(string serial);
    }
}
