/*
 * Declares camera cache coordination. Refresh of a camera set or of one serial number is
 * cancellable, and includeManualCaches must be passed explicitly here rather than defaulted.
 * Initialisation and removal work on camera sets.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching.Private
{
    internal interface ICameraCacheService
    {
        Task RefreshAsync(IEnumerable<Camera> cameras, bool includeManualCaches, CancellationToken ct);

        Task RefreshAsync(string serialNumber, bool includeManualCaches, CancellationToken ct);

        void Initialize(IEnumerable<Camera> cameras);

        Task RemoveAsync(IEnumerable<Camera> cameras);
    }
}
