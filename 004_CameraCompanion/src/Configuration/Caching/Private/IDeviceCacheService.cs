/*
 * Declares serial-keyed device cache coordination: cancellable refresh, asynchronous removal and
 * synchronous initialisation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching.Private
{
    internal interface IDeviceCacheService
    {
        Task RefreshAsync(string serialNumber, CancellationToken ct);

        Task RemoveAsync(string serialNumber);

        void Initialize(string serialNumber);
    }
}
