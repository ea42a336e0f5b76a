/*
 * Declares asynchronous cache refresh by serial number or by camera. includeManualCaches defaults
 * to false in both overloads.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICacheRefreshService
    {
        Task RefreshCachesAsync(string serialNumber, bool includeManualCaches = false);

        Task RefreshCachesAsync(Camera camera, bool includeManualCaches = false);
    }
}
