/*
 * Maps a recorder address between IPv4 and IPv6 as strings, and prepares a recorder Device for
 * IPv6 storage, returning a success flag.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    internal interface INvrIpv6InstallationService
    {
        Task<string> TryGetIpv6AddressAsync(string ipv4Address, CancellationToken ct);
        Task<string> TryGetIpv4AddressAsync(string ipv6Address, CancellationToken ct);
        Task<bool> PrepareNvrForIpv6StorageAsync(Device device, CancellationToken ct);
    }
}
