/*
 * Queries an NVR through its connection info for the NvrCapabilities it reports; cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    internal interface INvrCapabilitiesClient
    {
        Task<NvrCapabilities> GetCapabilitiesAsync(NvrConnectionInfo connectionInfo, CancellationToken ct);
    }
}
