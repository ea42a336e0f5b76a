/*
 * Forwards network-settings reads and writes to an INetworkSettingsClient for a Device. Each
 * method validates its arguments, resolves the Device into a VapixDevice through the injected
 * converter, and only then calls the client. When validation or conversion fails, no request
 * reaches the client. No state is kept between calls beyond the two injected services.
 */
using Axis.Core.Contracts;
using Axis.Vapix.NetworkSettings;
using Axis.Vapix.NetworkSettings.Parameters;
using Axis.Vapix.NetworkSettings.Responses;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.NetworkSettings.Private
{
    internal class NetworkSettingsClientWrapper : INetworkSettingsClientWrapper
    {
        private readonly INetworkSettingsClient networkSettingsClient;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NetworkSettingsClientWrapper(INetworkSettingsClient networkSettingsClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.networkSettingsClient = networkSettingsClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<NetworkInfoDto> GetNetworkInfoAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await networkSettingsClient.GetNetworkInfoAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Both arguments are checked before the device is resolved, so a null parameters object
        /// never triggers a conversion.
        /// </summary>
        public async Task SetResolverConfigurationAsync(Device device, SetResolverConfigurationParameters parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await networkSettingsClient.SetResolverConfigurationAsync(vapixDevice, parameters, ct);
        }

        /// <summary>
        /// The public name drops the word Address, but the call goes to the client's
        /// SetIPv6AddressConfigurationAsync with the parameters passed through unchanged.
        /// </summary>
        public async Task SetIPv6ConfigurationAsync(Device device, SetIPv6AddressConfigurationParameters parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await networkSettingsClient.SetIPv6AddressConfigurationAsync(vapixDevice, parameters, ct);
        }
    }
}
