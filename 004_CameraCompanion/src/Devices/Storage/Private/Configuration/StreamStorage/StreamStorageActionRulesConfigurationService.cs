/*
 * Rewrites the recording action rules on every camera of a device that records to stream storage.
 * InstallAsync first removes the device's existing rules of this kind. It then configures each
 * camera in turn: it converts the camera to its VAPIX form, parses the caller's earlier rules into
 * scheduled record configurations for that camera's video source, and derives from them whether
 * motion and continuous recording stay enabled. It then applies default motion and continuous
 * configurations on the chosen disk. Where multi-streaming is supported, it also creates or
 * updates a low action rule on the recorded video provider device.
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix.ActionRules;
    using Cameras;
    using global::Common.Extensions;
    using Devices.ActionRules;
    using Devices.Cache;
    using Recordings.RecordedVideoProvider;
    using Recordings;
    using Recordings.ActionRules;
    using Recordings.Schedules;

    internal class StreamStorageActionRulesConfigurationService : IStreamStorageActionRulesConfigurationService
    {
        private readonly ICameraService cameraService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IActionRuleService actionRuleService;
        private readonly IActionRuleHelper actionRuleHelper;
        private readonly IDefaultRecordConfigurationService defaultRecordConfigurationService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;


        public StreamStorageActionRulesConfigurationService(
            ICameraService cameraService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IScheduledRecordingService scheduledRecordingService, 
            IActionRuleService actionRuleService, 
            IActionRuleHelper actionRuleHelper,
            IDefaultRecordConfigurationService defaultRecordConfigurationService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.cameraService = cameraService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.scheduledRecordingService = scheduledRecordingService;
            this.actionRuleService = actionRuleService;
            this.actionRuleHelper = actionRuleHelper;
            this.defaultRecordConfigurationService = defaultRecordConfigurationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }


        /// <summary>
        /// Only device is checked for null. previousActionRules must be gathered by the caller
        /// before this call, because the removal below deletes the rules it describes, and it is
        /// the only record of which recording types were enabled.
        /// </summary>
        public async Task InstallAsync(
            Device device,
            IEnumerable<ActionRule> previousActionRules, 
            StreamStorageInfo storageInformation, 
            bool haveStorage, 
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info($"Installing action rules on {device}.");
            // Removal runs before any configuration, so rules written afterwards are not deleted
            // by it.
            await actionRuleService.RemoveAllAccActionRulesOnDeviceAsync(device, device.SerialNumber, ct);
            // The earlier rules are materialized once, so every camera parses the same list.
            await ConfigureActionRulesAsync(
                device, storageInformation, previousActionRules.ToReadOnlyList(), haveStorage, ct);
        }


        private async Task ConfigureActionRulesAsync(
            Device device, 
            StreamStorageInfo storageInformation, 
            IReadOnlyList<ActionRule> previousActionRules, 
            bool haveStorage, 
            CancellationToken ct)
        {
            // Cameras are configured one after another, all onto the same DiskId; an exception on
            // one camera stops the loop, and later cameras stay unconfigured.
            foreach (var camera in cameraService.GetCamerasForDevice(device))
            {
                Log.Info($"Preparing to configure for recording on camera {camera}");

                await ConfigureActionRuleAsync(
                    camera, storageInformation.DiskId, previousActionRules, haveStorage, ct);
            }
        }

        private async Task ConfigureActionRuleAsync(
            Cameras.Camera camera, 
            string diskId, 
            IReadOnlyList<ActionRule> previousActionRules, 
            bool haveStorage, 
            CancellationToken ct)
        {
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // Parsing is keyed by serial number, video source index and the multi-port and
            // multi-view flags, so each camera of a multi-source device gets only the
            // configurations that belong to its own source.
            var previousConfigurations = (await scheduledRecordingService.ParseToRecordConfigurationsAsync(
                    camera.Device.SerialNumber,
                    previousActionRules,
                    camera.VideoSourceIndex,
                    vapixCamera.IsMultiplePortDevice,
                    vapixCamera.IsMultipleViewDevice))
                .ToReadOnlyList();

            await ConfigureForRecordingAsync(vapixCamera, diskId, previousConfigurations, haveStorage, ct);
            Log.Info($"Recording is configured on device {camera}");
        }

        private async Task ConfigureForRecordingAsync(
            VapixCamera camera, 
            string storageId, 
            IReadOnlyList<ScheduledRecordConfiguration> previousConfigurations, 
            bool haveStorage, 
            CancellationToken ct)
        {
            // One enabled configuration of a type is enough to turn that type on. For example,
            // earlier configurations [continuous disabled, motion enabled] give motion true and
            // continuous false, and an empty list gives false for both.
            var enableMotionRecording = IsMotionRecordingEnabled(previousConfigurations);
            var enableContinuousRecording = IsContinuousRecordingEnabled(previousConfigurations);
            
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.Device.SerialNumber);
            // Motion is also enabled whenever haveStorage is false. With no earlier configurations
            // and haveStorage false, motion ends up on and continuous off; with haveStorage true,
            // both are off.
            await defaultRecordConfigurationService.SetDefaultMotionConfigurationAsync(
                camera, deviceCapabilities, storageId, enableMotionRecording || !haveStorage, ct);

            await defaultRecordConfigurationService.SetDefaultContinuousConfigurationAsync(
                camera,  deviceCapabilities, storageId, enableContinuousRecording, ct);

            if (await actionRuleHelper.IsMultiStreamingSupportedAsync(camera))
            {
                // The provider device is looked up by the camera's serial number. Its current
                // recording rules are listed just before the call, so CreateOrUpdate works from
                // the device's present state rather than from the list removed earlier.
                var rvp = recordedVideoProviderService.GetDevice(camera.Device.SerialNumber);
                var previousActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(rvp, camera.Device.SerialNumber, ct);
                await actionRuleService.CreateOrUpdateLowActionRuleAsync(rvp, camera, true, previousActionRules, ct);
            }
        }

        private static bool IsContinuousRecordingEnabled(IEnumerable<ScheduledRecordConfiguration> previousConfigurations)
        {
            // Continuous needs an exact type match, while motion below accepts any type for which
            // IsVideoMotionType is true.
            return previousConfigurations.Any(c => c.RecordingType == RecordingType.Continuous && c.IsEnabled);
        }

        private static bool IsMotionRecordingEnabled(IEnumerable<ScheduledRecordConfiguration> previousConfigurations)
        {
            return previousConfigurations.Any(
                c => c.RecordingType.IsVideoMotionType() && c.IsEnabled);
        }
    }
}
