/*
 * A configuration step that restarts one device and supplies a progress description from
 * resources. RunAsync logs the restart, looks up the device's product type by serial number and
 * passes it, together with the device, to the restarter.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Restart.Private
{
    internal class RestartDeviceOperation : IRestartDeviceOperation
    {
        private readonly IDeviceRestarter _deviceRestarter;
        private readonly IProductTypeService _productTypeService;

        public RestartDeviceOperation(IDeviceRestarter deviceRestarter, IProductTypeService productTypeService)
        {
            _deviceRestarter = deviceRestarter;
            _productTypeService = productTypeService;
        }

        public string Description => Resources.ConfigurationProgress_RestartingCamera;

        public async Task RunAsync(Device device)
        {
            Log.Info($"Restarting {device}.");
            // The product type is looked up on each run rather than stored.
            var productType = await _productTypeService.GetAsync(device.SerialNumber);
            // No cancellation token is passed, so an operation that has started cannot be
            // cancelled from here.
            await _deviceRestarter.RestartAsync(productType, device, CancellationToken.None);
        }
    }
}
