/*
 * Looks up a device's firmware version by serial number. It first asks the product type service
 * for the device's type, then reads from the NVR firmware cache for PritaRo devices and from the
 * general firmware cache for the other known types.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareVersionTreasury : IFirmwareVersionTreasury
    {
        private readonly IProductTypeService productTypeService;
        private readonly IFirmwareVersionCache firmwareVersionCache;
        private readonly INvrFirmwareVersionCache nvrFirmwareVersionCache;

        public FirmwareVersionTreasury(IProductTypeService productTypeService, IFirmwareVersionCache firmwareVersionCache, 
            INvrFirmwareVersionCache nvrFirmwareVersionCache)
        {
            this.productTypeService = productTypeService;
            this.firmwareVersionCache = firmwareVersionCache;
            this.nvrFirmwareVersionCache = nvrFirmwareVersionCache;
        }

        public async Task<FirmwareVersion> TryGetFirmwareVersionAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            var productType = await productTypeService.GetAsync(serialNumber);

            switch (productType)
            {
                // Unknown product types fall through to the general firmware cache, the same as
                // cameras and door stations.
                case ProductType.Unknown:
                case ProductType.Camera:
                case ProductType.DoorStation:
                    return await firmwareVersionCache.GetFirmwareVersionAsync(serialNumber);
                case ProductType.PritaRo:
                    return await nvrFirmwareVersionCache.TryGetAsync(serialNumber);
                default:
                    // Any ProductType value without a case here throws, so a newly added product
                    // type needs its own branch.
                    throw new InvalidOperationException($"Invalid {nameof(productType)}: {productType}");
            }
        }
    }
}
