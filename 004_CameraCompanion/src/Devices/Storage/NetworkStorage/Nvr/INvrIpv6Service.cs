/*
 * Contract mapping between IPv4 and IPv6 address strings, reading an NVR's IPv6 status and enabled
 * state, and preparing an NVR for IPv6 storage with a bool result.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Ipv6;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    internal interface INvrIpv6Service
    {
        Task<string> TryGetIpv6AddressAsync(string ipv4Address);

        Task<string> TryGetIpv4AddressAsync(string ipv6Address);

        Task<Ipv6Status> GetNvrIpv6StatusAsync(Device device, CancellationToken ct);

        Task<bool> IsIpv6EnabledAsync(Device device);

        Task<bool> PrepareNvrForIpv6StorageAsync(Device device);
    }
}
