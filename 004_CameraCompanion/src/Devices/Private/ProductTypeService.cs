/*
 * Resolves the product type for a serial number. It returns Unknown when no site session is logged
 * in. Otherwise it uses the type stored in the non-camera device settings, and only for serials
 * not found there does it await the device info cache.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites;
namespace CameraCompanion.Devices.Private
{
    internal class ProductTypeService : IProductTypeService
    {
        private readonly ISiteSession siteSession;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IDeviceInfoCache deviceInfoCache;

        public ProductTypeService(ISiteSession siteSession, INonCameraDeviceSettingService nonCameraDeviceSettingService, IDeviceInfoCache deviceInfoCache)
        {
            this.siteSession = siteSession;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.deviceInfoCache = deviceInfoCache;
        }

        public async Task<ProductType> GetAsync(string serialNumber)
        {
            serialNumber.RequiresNotNullOrWhiteSpace();

            // This check comes before any lookup, so neither source is touched while logged out.
            if (!siteSession.IsLoggedIn)
            {
                return ProductType.Unknown;
            }

            // Non-camera devices are answered from their stored settings without going to the
            // device info cache.
            if (nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var device))
            {
                return device.ProductType;
            }

            return (await deviceInfoCache.GetDeviceInfoAsync(serialNumber)).ProductType;
        }
    }
}
