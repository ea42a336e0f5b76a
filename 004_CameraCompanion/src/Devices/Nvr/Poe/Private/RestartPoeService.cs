/*
 * Cycles Power over Ethernet on one NVR port and waits for the devices it powers to come back.
 * RestartPoeAsync first finds the devices using the port and queues one maintenance task per
 * device, each of which waits for that device to restart through the device restarter. It then
 * queues one configuration task on the NVR itself, which turns the port off, pauses and turns it
 * on again. All these tasks are awaited together, so the returned task completes only after the
 * port cycle and every device wait have ended, and it faults if any of them failed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.ConnectedDevices;
using CameraCompanion.Wrappers.Vapix.Nvr.Poe;
using static System.Actions;

namespace CameraCompanion.Devices.Nvr.Poe.Private
{
    internal class RestartPoeService : IRestartPoeService
    {
        /// <summary>
        /// How long the port stays switched off before PerformRestartAsync turns it back on.
        /// </summary>
        private static readonly TimeSpan OneSecondDelay = TimeSpan.FromSeconds(1);

        private readonly IConfigurationService configurationService;
        private readonly IBlockingConfigurationOperationService blockingConfigurationOperationService;
        private readonly INvrPoeClientWrapper nvrPoeClientWrapper;
        private readonly IDelayService delayService;
        private readonly IDirectlyConnectedDevicesService directlyConnectedDevicesService;
        private readonly IProductTypeService productTypeService;
        private readonly IDeviceRestarter deviceRestarter;

        public RestartPoeService(
            IConfigurationService configurationService,
            IBlockingConfigurationOperationService blockingConfigurationOperationService,
            INvrPoeClientWrapper nvrPoeClientWrapper,
            IDelayService delayService,
            IDirectlyConnectedDevicesService directlyConnectedDevicesService,
            IProductTypeService productTypeService,
            IDeviceRestarter deviceRestarter)
        {
            this.configurationService = configurationService;
            this.blockingConfigurationOperationService = blockingConfigurationOperationService;
            this.nvrPoeClientWrapper = nvrPoeClientWrapper;
            this.delayService = delayService;
            this.directlyConnectedDevicesService = directlyConnectedDevicesService;
            this.productTypeService = productTypeService;
            this.deviceRestarter = deviceRestarter;
        }

        /// <summary>
        /// The serial must not be blank, but port has no range check here and is passed unchanged
        /// to the device lookup and to both port mode calls. If no device is found on the port,
        /// only the NVR task is queued and the port is still cycled.
        /// </summary>
        public Task RestartPoeAsync(string serial, uint port, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            return Log.Context(async () =>
            {
                Log.Info($"Restarting PoE on port {port} for {serial}.");

                List<Task> tasks = new List<Task>();

                var devices = await this.directlyConnectedDevicesService.GetDevicesUsingPortAsync(serial, port);

                foreach (var connectedDevice in devices)
                {
                    Log.Info($"Found {connectedDevice.Device} on port {port}.");

                    // Product types are fetched one device at a time, while the port still
                    // powers the device.
                    ProductType productType = await this.productTypeService.GetAsync(connectedDevice.Device.SerialNumber);

                    // productType is declared inside the loop, so each lambda captures the type
                    // fetched for its own device rather than the last one fetched.
                    DeviceOperation operationOnDirectlyConnectedDevices = new DeviceOperation(
                        d => this.deviceRestarter.WaitForDeviceRestartAsync(productType, d, ct),
                        "");
                    // The task is stored and not awaited, so the waits for several devices run
                    // side by side.
                    tasks.Add(this.blockingConfigurationOperationService.RunMaintenanceOperationsAsync(connectedDevice.Device.SerialNumber, DoNothing<Device>, operationOnDirectlyConnectedDevices));
                }

                DeviceOperation operationOnNvr = new DeviceOperation(
                    device => PerformRestartAsync(device, port, ct),
                    "");
                // The NVR operation is started only after every connected device's wait has
                // begun, and without awaiting, so those waits run while the port is being cycled.
                tasks.Add(this.configurationService.ConfigureDeviceAsync(serial, operationOnNvr));

                // WhenAll lets every task finish, even after one faults, and then rethrows. For
                // example, with two devices on the port, three tasks are awaited: two device waits
                // and the NVR task.
                await Task.WhenAll(tasks);
            });
        }

        /// <summary>
        /// The off call, the pause and the on call run strictly in that order, and each is given
        /// the caller's token.
        /// </summary>
        private async Task PerformRestartAsync(Device device, uint port, CancellationToken ct)
        {
            Log.Debug($"Setting port {port} on {device} to off.");
            await this.nvrPoeClientWrapper.SetPortModeAsync(device, port, false, ct);

            await this.delayService.WaitAsync(OneSecondDelay, ct);

            Log.Debug($"Setting port {port} on {device} to on.");
            await this.nvrPoeClientWrapper.SetPortModeAsync(device, port, true, ct);
        }
    }
}
