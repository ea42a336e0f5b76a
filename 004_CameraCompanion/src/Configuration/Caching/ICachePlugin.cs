/*
 * Declares a camera cache plugin with a refresh priority and cancellable refresh for one camera or
 * many. It also has synchronous initialisation from a camera set and asynchronous removal of one
 * camera.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICachePlugin
    {
        RefreshPriority RefreshPriority { get; }

        Task RefreshAsync(Camera camera, CancellationToken ct);

        Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct);

        void Initialize(IEnumerable<Camera> cameras);

        Task RemoveAsync(Camera camera);
    }
}
