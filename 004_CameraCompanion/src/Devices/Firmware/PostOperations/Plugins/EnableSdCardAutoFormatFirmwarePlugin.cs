/*
 * Post-firmware device plugin that asks the SD card service to set auto-format on the device,
 * without cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.SDCard;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Firmware.PostOperations.Plugins
{
    internal class EnableSdCardAutoFormatFirmwarePlugin : IDevicePostFirmwarePlugin
    {
        private readonly ISDCardAutoFormatService sdCardAutoFormatService;

        public EnableSdCardAutoFormatFirmwarePlugin(ISDCardAutoFormatService sdCardAutoFormatService)
        {
            this.sdCardAutoFormatService = sdCardAutoFormatService;
        }

        /// <summary>
        /// OrderBy is stable, so this and other plugins of equal priority keep their injection
        /// order.
        /// </summary>
        public PostFirmwarePluginPriority Priority => PostFirmwarePluginPriority.Low;

        public Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            return sdCardAutoFormatService.SetAutoFormatAsync(device, CancellationToken.None);
        }

        public bool IsValidTriggerForExecution(DeviceExecutionTriggers triggers)
        {
            // Only DeviceUpgraded qualifies; an NVR or wizard upgrade flag on its own leaves this
            // plugin out, unlike the IPv6 share plugin.
            return triggers.HasFlag(DeviceExecutionTriggers.DeviceUpgraded);
        }
    }
}
