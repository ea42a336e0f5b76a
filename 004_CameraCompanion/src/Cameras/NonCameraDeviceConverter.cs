/*
 * Wraps a Device as a NonCameraDevice: its connection info is fetched from the shared cache by
 * passing the whole device, not a serial number, and the result is built with the given name and a
 * fixed product type.
 */
namespace CameraCompanion.Cameras
{
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;

    public class NonCameraDeviceConverter : INonCameraDeviceConverter
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public NonCameraDeviceConverter(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<NonCameraDevice> ConvertToNonCameraDeviceAsync(Device nvrDevice, string name)
        {
            // Only the device is checked; a null name is passed through to the NonCameraDevice
            // constructor.
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            var deviceConnectionInfo = await this.deviceConnectionInfoCache.GetAsync(nvrDevice);
            // The product type is PritaRo for every device converted here, regardless of the
            // input.
            var nonCameraDevice = new NonCameraDevice(name, deviceConnectionInfo, Devices.ProductInfo.ProductType.PritaRo);
            return nonCameraDevice;
        }
    }
}
