/*
 * Runs post-firmware plugins for a device or an NVR. The device path keeps plugins whose trigger
 * check accepts the given flags, orders them by priority and runs them one at a time. The NVR path
 * keeps plugins that accept the trigger and runs them in the order they were injected. Both run
 * inside Log.Context, and in both the first failing plugin is logged and its exception rethrown,
 * so later plugins do not run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Firmware.PostOperations.Private
{
    internal class PostFirmwareUpgradeService : IPostFirmwareUpgradeService
    {
        private readonly IEnumerable<IDevicePostFirmwarePlugin> devicePlugins;
        private readonly IEnumerable<INvrPostFirmwarePlugin> nvrPlugins;
        private readonly ICameraService cameraService;

        public PostFirmwareUpgradeService(IEnumerable<IDevicePostFirmwarePlugin> devicePlugins,
                                          IEnumerable<INvrPostFirmwarePlugin> nvrPlugins,
                                          ICameraService cameraService)
        {
            this.devicePlugins = devicePlugins;
            this.nvrPlugins = nvrPlugins;
            this.cameraService = cameraService;
        }

        public Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            return Log.Context(async () =>
            {
                // Devices not known to the camera service are skipped without any log entry unless
                // the wizard flag is set.
                if (cameraService.Devices.Contains(device) || triggers.HasFlag(DeviceExecutionTriggers.WizardDeviceUpgraded))
                {
                    Log.Info($"Running post firmware plugins for device {device} with trigger {triggers}.");

                    // Where and OrderBy are deferred, so trigger checks run when the loop
                    // enumerates; OrderBy is stable, so plugins with equal priority keep injection
                    // order.
                    var pluginsToExecute = devicePlugins
                        .Where(p => p.IsValidTriggerForExecution(triggers))
                        .OrderBy(s => s.Priority);

                    await ExecuteDevicePluginsAsync(device, triggers, pluginsToExecute);
                }
            });
        }

        public Task ExecuteAsync(Device nvrDevice, NvrExecutionTrigger trigger)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            return Log.Context(async () =>
            {
                Log.Info($"Running post firmware plugins for NVR {nvrDevice}.");

                // No ordering by priority here; NVR plugins run in injection order.
                var plugins = nvrPlugins.Where(p => p.CanExecute(trigger));

                try
                {
                    foreach (var plugin in plugins)
                    {
                        Log.Info($"Running '{plugin.GetType().Name}' on NVR {nvrDevice}.");

                        await plugin.ExecuteAsync(nvrDevice);
                    }
                }
                catch (Exception ex) when(ex.IsNotFatal())
                {
                    Log.Warn($"Failed PostOperation {nvrDevice}. {ex}");
                    throw;
                }
            });
        }

        /// <summary>
        /// Rethrowing from inside the loop ends it, so one failure stops every plugin after it.
        /// </summary>
        private static async Task ExecuteDevicePluginsAsync(Device device, DeviceExecutionTriggers triggers, IEnumerable<IDevicePostFirmwarePlugin> pluginsToExecute)
        {
            foreach (var plugin in pluginsToExecute)
            {
                try
                {
                    Log.Info($"Running '{plugin.GetType().Name}' on {device}.");
                    await plugin.ExecuteAsync(device, triggers);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    Log.Warn($"Failed PostOperation {device}, {triggers}: '{plugin.GetType().Name}'. {ex}");
                    throw;
                }
            }
        }
    }
}
