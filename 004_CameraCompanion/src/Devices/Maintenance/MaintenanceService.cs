/*
 * Runs a restore or a factory default on one device through the factory default service and
 * reports the outcome as a boolean. Both calls use the camera product type and cannot be
 * cancelled.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using ProductInfo;
    using Restore;

    internal class MaintenanceService : IMaintenanceService
    {
        private readonly IFactoryDefaultService factoryDefaultService;

        public MaintenanceService(IFactoryDefaultService factoryDefaultService)
        {
            this.factoryDefaultService = factoryDefaultService;
        }

        public async Task<bool> RunMaintenanceOperationAsync(MaintenanceOperation operation, Device device)
        {
            try
            {
                // An operation that is neither Restore nor FactoryDefault matches no case, does
                // nothing and still returns true.
                switch (operation)
                {
                    case MaintenanceOperation.Restore:
                        Log.Info($"ControlEvent - Restoring device {device.SerialNumber}");
                        await this.factoryDefaultService.RestoreDeviceAsync(device, ProductType.Camera, System.Threading.CancellationToken.None);
                        break;
                    case MaintenanceOperation.FactoryDefault:
                        Log.Info($"ControlEvent - Factory defaulting device {device.SerialNumber}");
                        await this.factoryDefaultService.FactoryDefaultAsync(device, ProductType.Camera, System.Threading.CancellationToken.None);
                        break;
                }
            }
            catch (VapixException e)
            {
                // Only VapixException is logged and turned into false; any other exception
                // propagates to the caller.
                Log.Warn($"Operation failed for {device.SerialNumber}:{e}");
                return false;
            }

            return true;
        }
    }
}
