/*
 * Builds recorder attributes without reading any device parameters. One availability query to the
 * API service sets the disk API flag, and every other attribute is fixed.
 */
namespace CameraCompanion.Devices.Attributes.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;

    using CameraCompanion.Devices.Api;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Chipset;
    using CameraCompanion.Wrappers.Vapix.Param;

    using Log = Axis.Core.Logging.Log;

    internal class NvrAttributeRetriever : INvrAttributeRetriever
    {
        private readonly IApiService apiService;

        public NvrAttributeRetriever(IApiService apiService)
        {
            this.apiService = apiService;
        }

        public async Task<DeviceAttributes> GetAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            // Network disks count as supported when the API service reports "disk-management", which
            // applies the firmware overrides the other disk paths see.
            var isNetworkDisksSupported = await this.apiService.IsApiAvailableAsync(device, "disk-management", ct).ConfigureAwait(false);
            // The architecture is always ArmV7Hf, and application, local storage and network
            // storage support are always false. Only the disk API flag depends on the device.
            return new DeviceAttributes(
                device.SerialNumber,
                Architecture.ArmV7Hf,
                new DeviceCapabilities(
                    hasApplicationSupport: false,
                    hasLocalStorageSupport: false,
                    hasNetworkStorageSupport: false,
                    hasDiskApi: isNetworkDisksSupported));
        }
    }
}
