/*
 * Contract for caches that callers refresh explicitly, one camera per awaited RefreshAsync call.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface IManuallyRefreshedCache
    {
        Task RefreshAsync(Camera camera);
    }
}
