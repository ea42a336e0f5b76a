/*
 * Contract that returns the devices located by an NVR as a read-only collection, cancellable
 * through the token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrDiscoveryClient
    {
        Task<IReadOnlyCollection<NvrLocatedDevice>> GetConnectedDevicesAsync(Device device, System.Threading.CancellationToken ct);
    }
}
