/*
 * Declares a try-style asynchronous lookup of brand info by NVR serial number.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrBrandInfoCache
    {
        Task<DeviceBrandInfo> TryGetAsync(string serialNumber);
    }
}
