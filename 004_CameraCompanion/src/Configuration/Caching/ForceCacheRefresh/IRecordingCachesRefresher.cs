/*
 * Declares a cancellable refresh of all manual recording caches for one camera.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching.ForceCacheRefresh
{
    public interface IRecordingCachesRefresher
    {
        Task RefreshAllManualRecordingCachesAsync(Camera camera, CancellationToken ct);
    }
}
