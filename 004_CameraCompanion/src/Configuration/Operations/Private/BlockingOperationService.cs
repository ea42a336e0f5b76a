/*
 * Runs device configuration operations while marking the device, and any other devices the caller
 * lists, as busy in the shared ongoing-operations registry. The three shorter overloads fill in
 * defaults and forward to the full overload: an empty list of other devices, and the configuration
 * error handler's ShowErrorDialog as the error action. The full overload refuses a device that has
 * no associated camera, registers every serial, awaits the configuration service, and unregisters
 * the serials afterwards whatever the outcome. The boolean result is the configuration service's
 * success flag, or false when nothing ran.
 */
namespace CameraCompanion.Configuration.Operations.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;

    internal class BlockingOperationService : IBlockingOperationService
    {
        private readonly ICameraService cameraService;
        private readonly IConfigurationErrorHandler configurationErrorHandler;
        private readonly IConfigurationService configurationService;

        private readonly IOngoingBlockingOperationsService ongoingBlockingOperationsService;

        public BlockingOperationService(
            ICameraService cameraService,
            IConfigurationErrorHandler configurationErrorHandler,
            IConfigurationService configurationService,
            IOngoingBlockingOperationsService ongoingBlockingOperationsService)
        {
            this.cameraService = cameraService;
            this.configurationErrorHandler = configurationErrorHandler;
            this.configurationService = configurationService;
            this.ongoingBlockingOperationsService = ongoingBlockingOperationsService;
        }

        /// <inheritdoc />
        public Task<bool> RunOperationsAsync(Device device, params IDeviceOperation[] deviceOperationsToExecute)
        {
            // A new empty list is created on each call, so no list is shared between callers.
            return this.RunOperationsAsync(device, new List<Device>(), this.configurationErrorHandler.ShowErrorDialog, deviceOperationsToExecute);
        }

        /// <inheritdoc />
        public Task<bool> RunOperationsAsync(Device device, List<Device> otherAffectedDevices, params IDeviceOperation[] deviceOperationsToExecute)
        {
            return this.RunOperationsAsync(device, otherAffectedDevices, this.configurationErrorHandler.ShowErrorDialog, deviceOperationsToExecute);
        }

        /// <inheritdoc />
        public Task<bool> RunOperationsAsync(Device device, System.Action<Device> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute)
        {
            return this.RunOperationsAsync(device, new List<Device>(), onConfigurationErrorAction, deviceOperationsToExecute);
        }

        /// <inheritdoc />
        public async Task<bool> RunOperationsAsync(Device device, List<Device> otherAffectedDevices, System.Action<Device> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(otherAffectedDevices, nameof(otherAffectedDevices));

            // Only whether a camera exists matters here; the camera itself is not used further. If
            // none is found, the method returns false before any serial is registered, so the
            // finally block is never reached.
            var camerasForDevice = this.cameraService.GetCamerasForDevice(device);
            var firstCamera = camerasForDevice.FirstOrDefault();
            if (firstCamera == null)
            {
                Axis.Core.Logging.Log.Warn($"Unable to find cameras for device: {device}, aborting operation.");
                return false;
            }

            bool success;

            try
            {
                // The device is registered before the configuration call, so HasOngoingOperation
                // reports it as busy for the whole run.
                this.ongoingBlockingOperationsService.Add(device.SerialNumber);

                foreach (var otherAffectedDevice in otherAffectedDevices)
                {
                    this.ongoingBlockingOperationsService.Add(otherAffectedDevice.SerialNumber);
                }

                success = await this.configurationService.ConfigureDeviceAsync(device.SerialNumber, onConfigurationErrorAction, deviceOperationsToExecute);
            }
            finally
            {
                // This sits in finally so the serials are released even when ConfigureDeviceAsync
                // throws, and the exception still propagates to the caller. Each Remove matches
                // one Add, so a device listed twice is added twice and removed twice.
                this.ongoingBlockingOperationsService.Remove(device.SerialNumber);

                foreach (var otherAffectedDevice in otherAffectedDevices)
                {
                    this.ongoingBlockingOperationsService.Remove(otherAffectedDevice.SerialNumber);
                }
            }

            return success;
        }
    }
}
