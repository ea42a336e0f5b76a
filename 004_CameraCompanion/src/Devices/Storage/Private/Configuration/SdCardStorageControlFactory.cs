/*
 * Decides whether a camera gets the SD card storage control. It returns null when the device lacks
 * local storage support or no supplied configuration is an SD card. It does not check the camera's
 * selected storage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal class SdCardStorageControlFactory: IStorageControlFactory
    {
        private readonly IDeviceAttributesStore deviceAttributesStore;
        private readonly Func<StorageControlParameters, ISDCardStorageControlViewModel> sdCardProvider;
        private readonly IProductTypeService productTypeService;

        public SdCardStorageControlFactory(IDeviceAttributesStore deviceAttributesStore,
            Func<StorageControlParameters, ISDCardStorageControlViewModel> sdCardProvider,
            IProductTypeService productTypeService)
        {
            this.deviceAttributesStore = deviceAttributesStore;
            this.sdCardProvider = sdCardProvider;
            this.productTypeService = productTypeService;
        }

        public async Task<IStorageControlViewModel> TryCreateAsync(StorageControlParameters parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            ProductType productType = await productTypeService.GetAsync(parameters.Camera.SerialNumber);
            // Device attributes depend on the product type fetched by serial number in the
            // previous step.
            var deviceAttributes = await deviceAttributesStore.GetDeviceAttributesAsync(parameters.Camera.Device, productType);
            if (!deviceAttributes.HasLocalStorageSupport)
            {
                return null;
            }

            // At least one key in the configuration dictionary must be an SD card configuration.
            // For example, a dictionary whose keys are all network shares returns null even when
            // the device supports local storage.
            if (!parameters.StorageConfigurations.Any(c => c.Key.IsSDCard))
            {
                return null;
            }

            return sdCardProvider(parameters);
        }
    }
}
