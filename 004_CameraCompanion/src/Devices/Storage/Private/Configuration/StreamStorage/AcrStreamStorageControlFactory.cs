/*
 * Creates the ACR stream storage view model for a camera only when the device attribute store
 * reports support for neither local nor network storage. Otherwise it logs and returns null.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    internal class AcrStreamStorageControlFactory : IStorageControlFactory
    {
        private readonly IDeviceAttributesStore deviceAttributesStore;
        private readonly Func<StorageControlParameters, IAcrStreamStorageControlViewModel> provider;

        public AcrStreamStorageControlFactory(IDeviceAttributesStore deviceAttributesStore,
                                              Func<StorageControlParameters, IAcrStreamStorageControlViewModel> provider)
        {
            this.deviceAttributesStore = deviceAttributesStore;
            this.provider = provider;
        }

        public async Task<IStorageControlViewModel> TryCreateAsync(StorageControlParameters parameters)
        {
            // The parameters must be non-null, because the camera's device is read from them next.
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            // The attributes are looked up with the product type fixed to Camera.
            var deviceAbilities = await deviceAttributesStore.GetDeviceAttributesAsync(parameters.Camera.Device, CameraCompanion.Devices.ProductInfo.ProductType.Camera);

            // Support for either storage kind rules the camera out. For example, a camera with
            // only network storage support gets null.
            if (deviceAbilities.HasLocalStorageSupport ||
                deviceAbilities.HasNetworkStorageSupport)
            {
                Log.Debug($"Device {parameters.Camera.Device} not allowed for ACR stream storage.");
                return null;
            }

            Log.Info($"Creating ACR stream storage view model for {parameters.Camera.Device}.");
            return provider(parameters);
        }
    }
}
