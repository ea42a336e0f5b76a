namespace CameraCompanion.Devices.Attributes.Private
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix.ApiDiscovery;

    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Chipset;
    using CameraCompanion.Wrappers.Vapix.Param;

    using Log = Axis.Core.Logging.Log;

    internal class NvrAttributeRetriever : INvrAttributeRetriever
    {
        private readonly IApiDiscoveryClient apiDiscoveryClient;
        private readonly Cameras.IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrAttributeRetriever(
            IApiDiscoveryClient apiDiscoveryClient,
            Cameras.IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.apiDiscoveryClient = apiDiscoveryClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Recorder attributes do not come from parameters. The architecture is always ArmV7Hf,
        /// application install is never supported, and only network disk support is read from the
        /// device.
        /// </summary>
        public async Task<DeviceAttributes> GetAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Network disks count as supported when the device's API list contains an entry with
            // the id "disk-management".
            var isNetworkDisksSupported = (await this.apiDiscoveryClient.GetApiListAsync(vapixDevice, ct).ConfigureAwait(false)).Any(
                a => a.Id == "disk-management");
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
