/*
 * Post-firmware device plugin that hands the upgraded device to the share conversion service for
 * IPv6, when a device, NVR or wizard upgrade trigger is present.
 */
using System.Threading;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Storage.NetworkStorage;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.PostOperations.Plugins
{
    internal class ConvertToIpv6ShareFirmwarePlugin : IDevicePostFirmwarePlugin
    {
        private readonly IConvertShareService convertShareService;

        /// <summary>
        /// PostFirmwareUpgradeService sorts device plugins by this value before running them.
        /// </summary>
        public PostFirmwarePluginPriority Priority => PostFirmwarePluginPriority.Low;

        public ConvertToIpv6ShareFirmwarePlugin(IConvertShareService convertShareService)
        {
            this.convertShareService = convertShareService;
        }

        public Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Try to change to IPv6 for device {device} if applicable.");

            // Triggers are not used here, and the call runs without cancellation; the returned
            // task carries any failure to the caller.
            return convertShareService.ConvertToIpv6ShareAsync(device, CancellationToken.None);
        }

        public bool IsValidTriggerForExecution(DeviceExecutionTriggers triggers)
        {
            // Triggers are flags, so any one of these three is enough.
            return triggers.HasFlag(DeviceExecutionTriggers.DeviceUpgraded) ||
                   triggers.HasFlag(DeviceExecutionTriggers.NvrUpgraded) ||
                   triggers.HasFlag(DeviceExecutionTriggers.WizardDeviceUpgraded);
        }
    }
}
