/*
 * Contract for checking whether credentials are accepted by an NVR: either a Device's own
 * credentials, or an explicit NetworkCredential for a raw address and port.
 */
using System.Net;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    internal interface INvrAuthenticationClient
    {
        Task<bool> IsAuthenticationValidAsync(Device device, System.Threading.CancellationToken ct);

        Task<bool> IsAuthenticationValidAsync(string address, int port, NetworkCredential credential, System.Threading.CancellationToken ct);
    }
}
