/*
 * Declares a serial-keyed device cache plugin with synchronous initialisation, cancellable refresh
 * and asynchronous removal.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching
{
    internal interface IDeviceCachePlugin
    {
        void Initialize(string serialNumber);

        Task RefreshAsync(string serialNumber, CancellationToken ct);

        Task RemoveAsync(string serialNumber);
    }
}
