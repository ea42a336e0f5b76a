using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.NetworkSettings.Parameters;
using Axis.Vapix.NetworkSettings.Responses;


namespace CameraCompanion.Wrappers.Vapix.NetworkSettings
{
    /// <summary>
    /// NetworkSettings HTTP client wrapper.
    /// </summary>
    public interface INetworkSettingsClientWrapper
    {
        /// <summary>
        /// Gets network information.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="NetworkInfoDto"/>.</returns>        
        Task<NetworkInfoDto> GetNetworkInfoAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Sets DNS server IP addresses and static configurations over DHCP, or name server IP addresses if DHCP 
        /// configuration is disabled.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">The parameters to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetResolverConfigurationAsync(Device device, SetResolverConfigurationParameters parameters, CancellationToken ct);


        /// <summary>
        /// Sets the IPv6 address configuration (the manually configured static IPv6 address). 
        /// It also sets the duplicate address detection settings.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">The parameters to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetIPv6ConfigurationAsync(Device device, SetIPv6AddressConfigurationParameters parameters, CancellationToken ct);
    }
}
