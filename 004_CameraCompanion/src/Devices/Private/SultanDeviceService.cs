/*
 * Decides whether a camera known to the camera service has the ArmV5Tejl chipset architecture. It
 * looks up the camera, gets its product type from the product type service, and passes both to the
 * device attributes store. It then compares the reported architecture.
 */
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.DependencyInjection;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Chipset;
namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class SultanDeviceService : ISultanDeviceService
    {
        private readonly ICameraService cameraService;
        private readonly IDeviceAttributesStore deviceAttributesStore;
        private readonly IProductTypeService productTypeService;

        public SultanDeviceService(ICameraService cameraService, IDeviceAttributesStore deviceAttributesStore, IProductTypeService productTypeService)
        {
            this.cameraService = cameraService;
            this.deviceAttributesStore = deviceAttributesStore;
            this.productTypeService = productTypeService;
        }

        public async Task<bool> IsSultanDeviceAsync(string serialNumber)
        {
            try
            {
                // A serial number unknown to the camera service gives false without calling the
                // other services.
                var device = cameraService.TryGetDevice(serialNumber);
                if (device == null)
                {
                    return false;
                }

                // When no site session is logged in this yields Unknown, which is still passed on
                // to the attributes store.
                var productType =  await productTypeService.GetAsync(serialNumber);
                var deviceAttributes =  await deviceAttributesStore.GetDeviceAttributesAsync(device, productType);

                return deviceAttributes.ChipsetArchitecture == Architecture.ArmV5Tejl;
            }
            catch (VapixException e)
            {
                Log.Warn($"Unable to get if it is a sultan device. {e}");
                return false;
            }
        }
    }
}
