/*
 * Contract for locating NVRs: listing discovered NVR devices, updating caches from Bonjour
 * discovery, and looking up a single NVR by address, which takes no token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrDiscoveryService
    {
        Task<IReadOnlyCollection<DiscoveredDevice>> GetNvrDevicesAsync(System.Threading.CancellationToken ct);

        Task UpdateCachesWithBonjourDiscoveryAsync(System.Threading.CancellationToken ct);

        Task<DiscoveredDevice> TryFindNvrDeviceAsync(string address);
    }
}
