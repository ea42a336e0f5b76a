/*
 * Resolves a host from an address string asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrHostAddressResolver
    {
        Task<string> ResolveHostAsync(string address);
    }
}
