/*
 * Updates the quota on a recorder Device and reports success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public interface INvrQuotaService
    {
        Task<bool> UpdateQuotaAsync(Device nvr, CancellationToken ct);
    }
}
