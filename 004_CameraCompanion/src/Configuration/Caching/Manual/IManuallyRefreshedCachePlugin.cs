/*
 * Extends the cache plugin with a cancellable ForceRefreshAsync for one camera or many, separate
 * from the inherited RefreshAsync pair.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching.Manual
{
    public interface IManuallyRefreshedCachePlugin : ICachePlugin
    {
        Task ForceRefreshAsync(Camera camera, CancellationToken ct);

        Task ForceRefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct);
    }
}
