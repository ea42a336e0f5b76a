// Stand-in for the maker's Axis.Vapix network-settings API client.
namespace Axis.Vapix.NetworkSettings
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.NetworkSettings.Parameters;
    using Axis.Vapix.NetworkSettings.Responses;

    public interface INetworkSettingsClient
    {
        Task<NetworkInfoDto> GetNetworkInfoAsync(VapixDevice device, CancellationToken ct);

        Task SetResolverConfigurationAsync(VapixDevice device, SetResolverConfigurationParameters parameters, CancellationToken ct);

        Task SetIPv6AddressConfigurationAsync(VapixDevice device, SetIPv6AddressConfigurationParameters parameters, CancellationToken ct);
    }
}
