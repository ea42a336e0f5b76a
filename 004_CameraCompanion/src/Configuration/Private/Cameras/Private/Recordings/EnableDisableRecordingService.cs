/*
 * Turns recording on or off for a camera by setting the enabled state of the recording's action
 * rules on the device that records for it. SetRecordingStateAsync looks up the camera and resolves
 * its recording device. When the camera records itself, it runs one camera configuration.
 * Otherwise it runs a device configuration on the recording device alongside a camera
 * configuration that waits for it, and both share one synchronize operation built over the two
 * serial numbers. The result is false for an unknown camera and otherwise comes from the
 * device-side or camera-side configure call that carried the rule change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Recordings.RecordedVideoProvider;
using JetBrains.Annotations;
using Axis.Core;
using Axis.Core.Caching;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal class EnableDisableRecordingService : IEnableDisableRecordingService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly ICameraService cameraService;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshCameraOperation refreshCameraOperation;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider;

        public EnableDisableRecordingService(IActionRuleService actionRuleService, ICameraService cameraService,
            IConfigurationService configurationService, IRefreshCameraOperation refreshCameraOperation,
            IRefreshDeviceOperation refreshDeviceOperation, IRecordedVideoProviderService recordedVideoProviderService,
            Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider)
        {
            this.actionRuleService = actionRuleService;
            this.cameraService = cameraService;
            this.configurationService = configurationService;
            this.refreshCameraOperation = refreshCameraOperation;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.synchronizeOperationProvider = synchronizeOperationProvider;
            this.refreshDeviceOperation = refreshDeviceOperation;
        }

        /// <inheritdoc />
        public async Task<bool> SetRecordingStateAsync([NotNull] ValidRecordingInfo recordingInfo, bool enable)
        {
            // An unknown camera id logs a warning and returns false without touching any device.
            if (!cameraService.TryGetCamera(recordingInfo.CameraId, out var camera))
            {
                Log.Warn($"Could not get camera from {recordingInfo.CameraId} for toggling recording state.");
                return false;
            }

            var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);

            // The local function captures rvp, so the rules are always written to the recording
            // device; the argument each operation receives is ignored.
            Task ApplyToCamera() => EnableDisableActionRulesAsync(rvp, camera, enable, recordingInfo.ActionRules);

            // The camera records itself, so a single camera configuration with the camera refresh
            // is enough.
            if (rvp == camera.Device)
            {
                Log.Info($"Set recording state \"{enable}\" on {camera}");
                var cameraOperation = new CameraOperation(c => ApplyToCamera());
                return await configurationService.ConfigureCameraAsync(camera, cameraOperation, refreshCameraOperation);
            }

            Log.Info($"Set recording state \"{enable}\" on {rvp} for {camera}");
            // One synchronize operation is created and shared, so the device side and the camera
            // side run against the same instance.
            var synchronizeOperation =
                synchronizeOperationProvider(new List<string> {rvp.SerialNumber, camera.SerialNumber});
            var deviceOperation = new DeviceOperation(d => ApplyToCamera(), "");
            var configureTask = configurationService.ConfigureDeviceAsync(rvp.SerialNumber, synchronizeOperation,
                deviceOperation, refreshDeviceOperation);
            // The camera side only runs the synchronize operation on its own device, and its
            // WaitOperation waits on the device task.
            var cameraTask = configurationService.ConfigureCameraAsync(camera,
                new CameraOperation(c => synchronizeOperation.RunAsync(c.Device)),
                new WaitOperation(() => configureTask, ""), refreshCameraOperation);

            // Both tasks are awaited, but only the device task's result is returned; the camera
            // task's bool is discarded.
            await Task.WhenAll(configureTask, cameraTask);
            return await configureTask;
        }

        private async Task EnableDisableActionRulesAsync(Device onDevice, Camera camera, bool enable,
            IEnumerable<ActionRule> actionRules)
        {
            // Each rule is replaced through With(enabled: enable); the main rules are updated
            // before the call that updates low action rules if present.
            var updatedActionRules = actionRules.Select(ar => ar.With(enabled: enable));
            await actionRuleService.UpdateActionRulesAsync(onDevice, updatedActionRules, CancellationToken.None);
            await actionRuleService.UpdateLowActionRulesIfPresentAsync(onDevice, camera, CancellationToken.None);
        }
    }
}
