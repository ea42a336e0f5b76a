/*
 * Decides whether a camera gets the network-share storage control and builds it through an
 * injected delegate when it does. A null result means this factory supplies no control for the
 * camera. The camera's selected storage is checked first. The product type and device attributes
 * are then looked up to confirm network storage support.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal class NetworkStorageControlFactory : IStorageControlFactory
    {
        private readonly IDeviceAttributesStore deviceAttributesStore;
        /// <summary>
        /// Creates the view model from the same parameters object passed to TryCreateAsync.
        /// </summary>
        private readonly Func<StorageControlParameters, INetworkShareControlViewModel> networkShareProvider;
        private readonly IProductTypeService productTypeService;
        private readonly ISelectedStorageService selectedStorageService;

        public NetworkStorageControlFactory(IDeviceAttributesStore deviceAttributesStore,
            Func<StorageControlParameters, INetworkShareControlViewModel> networkShareProvider,
            IProductTypeService productTypeService,
            ISelectedStorageService selectedStorageService)
        {
            this.networkShareProvider = networkShareProvider;
            this.productTypeService = productTypeService;
            this.selectedStorageService = selectedStorageService;
            this.deviceAttributesStore = deviceAttributesStore;
        }

        public async Task<IStorageControlViewModel> TryCreateAsync(StorageControlParameters parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            // Requires parameters.Camera to be non-null, which the StorageControlParameters
            // constructor enforces.
            var selectedStorage = await selectedStorageService.GetSelectedStorageAsync(parameters.Camera.Id);
            // Checked before any device queries, so a camera whose selected storage is stream
            // storage skips the product type and attribute lookups.
            if (selectedStorage is CameraCompanion.Devices.Storage.StreamStorage)
            {
                return null;
            }

            // Device attributes depend on the product type, so the type is fetched by serial
            // number first.
            ProductType productType = await productTypeService.GetAsync(parameters.Camera.SerialNumber);
            var deviceAttributes = await deviceAttributesStore.GetDeviceAttributesAsync(parameters.Camera.Device, productType);
            if (!deviceAttributes.HasNetworkStorageSupport)
            {
                return null;
            }

            // Reached only when the selected storage is not stream storage and the device reports
            // network storage support.
            return networkShareProvider(parameters);
        }
    }
}
