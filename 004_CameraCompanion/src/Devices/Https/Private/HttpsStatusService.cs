/*
 * Works out whether HTTPS is unsupported, enabled or disabled for a device, identified by its
 * serial number. The firmware version and product type are looked up first. If the firmware
 * checker reports no HTTPS support for that pair, the device connection info is never read.
 * Otherwise the answer comes from the security mode flags stored in the connection info cache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;

namespace CameraCompanion.Devices.Https.Private
{
    internal class HttpsStatusService : IHttpsStatusService
    {
        private readonly IFirmwareVersionCache _firmwareVersionCache;
        private readonly IDeviceConnectionInfoCache _deviceConnectionInfoCache;
        private readonly IProductTypeService _productTypeService;

        public HttpsStatusService(IFirmwareVersionCache firmwareVersionCache,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IProductTypeService productTypeService)
        {
            _firmwareVersionCache = firmwareVersionCache;
            _deviceConnectionInfoCache = deviceConnectionInfoCache;
            _productTypeService = productTypeService;
        }

        /// <summary>
        /// The cancellation token is accepted but not passed to any of the cache lookups.
        /// </summary>
        public async Task<HttpsStatus> GetAsync(string serialNumber, CancellationToken ct)
        {
            var firmwareVersion = await _firmwareVersionCache.GetFirmwareVersionAsync(serialNumber);
            var productType = await _productTypeService.GetAsync(serialNumber);
            // The version is compared as text together with the product type, and only
            // NotSupported stops the method here.
            if (SupportedFirmwareVersionChecker.IsHttpsSupported(firmwareVersion.ToString(), productType) == FirmwareVersionStatus.NotSupported)
                return HttpsStatus.NotSupported;

            var deviceConnectionInfo = await _deviceConnectionInfoCache.GetAsync(serialNumber);
            // HasFlag tests only the Https bit, so other security mode flags set alongside it do
            // not change the result.
            return deviceConnectionInfo.SecurityMode.HasFlag(Axis.Vapix.VapixSecurityMode.Https) ? HttpsStatus.Enabled : HttpsStatus.Disabled;
        }
    }
}
