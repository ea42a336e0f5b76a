/*
 * Contract for querying NVR capabilities, either from a Device or from raw ConnectionInfo together
 * with explicit NetworkCredential values, both cancellable.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrCapabilitiesClient
    {
        Task<NvrCapabilities> GetCapabilitiesAsync(Device device, CancellationToken ct);

        Task<NvrCapabilities> GetCapabilitiesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
    }
}
