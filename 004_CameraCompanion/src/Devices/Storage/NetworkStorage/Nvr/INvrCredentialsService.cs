/*
 * Finds and checks recorder credentials, either by address and port or by Device. It also returns
 * the current user's credentials synchronously.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrCredentialsService
    {
        /// <summary>
        /// credentials defaults to null, so callers may omit a starting credential.
        /// </summary>
        Task<NetworkCredential> TryFindCredentialsAsync(string address, uint port, CancellationToken ct, NetworkCredential credentials = null);

        Task<NetworkCredential> TryFindCredentialsAsync(Device device, CancellationToken ct);

        NetworkCredential GetCurrentUserCredentials();

        Task<bool> IsAuthenticationValidAsync(string address, uint port, NetworkCredential credential, CancellationToken ct);
        Task<bool> IsAuthenticationValidAsync(Device device, CancellationToken ct);
    }
}
