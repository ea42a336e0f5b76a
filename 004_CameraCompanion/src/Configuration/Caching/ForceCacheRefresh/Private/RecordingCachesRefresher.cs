/*
 * Forces a refresh of every injected manual recording cache for one camera. All refreshes are
 * started at once and awaited together. The returned task faults if any refresh fails, and it
 * completes at once when no caches are injected.
 */
using Axis.Core.Logging;
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Manual;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Configuration.Caching.ForceCacheRefresh.Private
{
    internal class RecordingCachesRefresher : IRecordingCachesRefresher
    {
        private readonly IEnumerable<IRecordingCache> manualRecordingCaches;

        public RecordingCachesRefresher(IEnumerable<IRecordingCache> manualRecordingCaches)
        {
            this.manualRecordingCaches = manualRecordingCaches;
        }

        public Task RefreshAllManualRecordingCachesAsync(Camera camera, CancellationToken ct)
        {
            return Task.WhenAll(manualRecordingCaches.Select(cache => this.RefreshCheckboxStatesAsync(cache, camera, ct)));
        }

        private Task RefreshCheckboxStatesAsync(IRecordingCache cache, Camera camera, CancellationToken ct)
        {
            // The explicit cast throws InvalidCastException for an IRecordingCache that does not
            // also implement IManuallyRefreshedCachePlugin.
            return ((IManuallyRefreshedCachePlugin)cache).ForceRefreshAsync(camera, ct);
        }
    }
}
