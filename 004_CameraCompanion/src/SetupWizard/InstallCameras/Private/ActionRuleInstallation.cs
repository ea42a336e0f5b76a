/*
 * Sets up recording of an installed camera onto NVR stream storage. The public entry point acts
 * only for StreamStorageInfo. It lists the recording action rules the storage device already holds
 * for the camera, then turns them into record configurations. With none, it writes default
 * recording setup: recording groups when supported, two default stream configurations and, for
 * multistreaming cameras, a low action rule. When configurations exist but point at another disk,
 * all of them are rewritten to the new disk; when all already use it, nothing changes.
 */
using static Axis.Core.Contracts.Parameter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.Recordings.Schedules;
using Common.Extensions;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal sealed class ActionRuleInstallation : IActionRuleInstallation
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IActionRuleService actionRuleService;
        private readonly IDefaultRecordConfigurationService defaultRecordConfigurationService;
        private readonly IDeviceFactory deviceFactory;
        private readonly IRecordingGroupService recordingGroupService;
        private readonly IApiService apiService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IActionRuleHelper actionRuleHelper;

        public ActionRuleInstallation(
            IScheduledRecordingService scheduledRecordingService,
            IActionRuleService actionRuleService,
            IDefaultRecordConfigurationService defaultRecordConfigurationService,
            IDeviceFactory deviceFactory,
            IRecordingGroupService recordingGroupService,
            IApiService apiService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IActionRuleHelper actionRuleHelper)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.actionRuleService = actionRuleService;
            this.defaultRecordConfigurationService = defaultRecordConfigurationService;
            this.deviceFactory = deviceFactory;
            this.recordingGroupService = recordingGroupService;
            this.apiService = apiService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.actionRuleHelper = actionRuleHelper;
        }

        /// <summary>
        /// A null storageInformation or any other storage type fails the pattern match and returns
        /// without touching any device.
        /// </summary>
        public async Task InstallStreamStorageAsync(InstallCamera installCamera, IStorageInformation storageInformation, CancellationToken ct)
        {
            RequiresNotNull(installCamera);
            if (!(storageInformation is StreamStorageInfo streamStorageInfo))
            {
                return;
            }

            // Rules are read from the storage device and filtered by the camera's serial number,
            // so only this camera's existing recordings are considered.
            var actionRules = await GetActionRulesAsync(installCamera.ToDevice(), storageInformation, ct);
            // This creates a second device instance for the NVR, separate from the one built
            // inside GetActionRulesAsync.
            var onDevice = GetStorageDevice(storageInformation, installCamera.ToCamera());
            await ConfigureActionRuleAsync(onDevice, installCamera, streamStorageInfo.DiskId, actionRules, streamStorageInfo.RetentionTimeInDays, ct);
        }

        private async Task ConfigureActionRuleAsync(Device onDevice, InstallCamera installCamera, string storageId, IEnumerable<ActionRule> actionRules, int? retentionTimeInDays, CancellationToken ct)
        {
            // The Vapix camera supplies the serial number and the multi-port and multi-view flags
            // the parser needs.
            var camera = await toVapixDeviceConverter.ToVapixCameraAsync(installCamera);
            // Materialized once because Any, All and Select below each enumerate it.
            var actionRuleConfiguration =
                (await scheduledRecordingService.ParseToRecordConfigurationsAsync(
                    camera.Device.SerialNumber,
                    actionRules,
                    installCamera.VideoSourceIndex,
                    camera.IsMultiplePortDevice,
                    camera.IsMultipleViewDevice)).ToReadOnlyList();

            // No parsed configuration means the camera has never been set up to record on this
            // storage, so a full default setup follows.
            if (!actionRuleConfiguration.Any())
            {
                Log.Info($"Configuring record configuration(s) for {installCamera} on {onDevice}");
                await ConfigureForRecordingAsync(onDevice, installCamera, storageId, retentionTimeInDays, ct);
                return;
            }

            // Example: configurations on "disk1" and "disk1" with storageId "disk1" return here;
            // if one is on "disk2", every configuration, matching ones included, is rewritten
            // below.
            if (actionRuleConfiguration.All(s => s.StorageId == storageId))
            {
                Log.Info($"Record configuration(s) for {installCamera} on {onDevice} are up-to-date, no changes required.");
                return;
            }

            Log.Info($"Record configuration(s) previously set for {installCamera}, but storage changed. Updating configuration(s).");
            // Each existing configuration is copied with the new storage id and all updates run
            // concurrently; the first failure surfaces from Task.WhenAll after all have finished.
            await Task.WhenAll(actionRuleConfiguration.Select(existing => existing.With(storageId)).Select(updatedConfiguration => scheduledRecordingService.UpdateRecordConfigurationAsync(onDevice, installCamera.ToDevice(), installCamera.DeviceCapabilities, (int)installCamera.VideoSourceIndex, updatedConfiguration, installCamera.IsMultiplePortDevice, installCamera.IsMultipleViewDevice, ct)));

            Log.Info($"Recording is configured for {installCamera} on {onDevice}");
        }

        private async Task ConfigureForRecordingAsync(Device onDevice, InstallCamera installCamera, string storageId, int? retentionTimeInDays, CancellationToken ct)
        {
            // Recording groups are only written when the storage device reports the
            // "recording-group" API.
            if (await apiService.IsApiAvailableAsync(onDevice, "recording-group", ct))
            {
                await recordingGroupService.AddOrUpdateRecordingGroupsAsync(onDevice, installCamera.ToCamera(), retentionTimeInDays, installCamera.IsMultiplePortDevice, installCamera.IsMultipleViewDevice, ct);
            }
            // Two defaults are written in turn: High quality with motion recording and the flag
            // set to true, then Low quality with continuous recording and the flag set to false.
            await defaultRecordConfigurationService.SetDefaultStreamStorageConfigurationAsync(onDevice, installCamera.ToCamera(), installCamera.DeviceCapabilities, storageId, true, StreamProfileQuality.High, RecordingMode.Motion, installCamera.IsMultiplePortDevice, installCamera.IsMultipleViewDevice, ct);
            await defaultRecordConfigurationService.SetDefaultStreamStorageConfigurationAsync(onDevice, installCamera.ToCamera(), installCamera.DeviceCapabilities, storageId, false, StreamProfileQuality.Low, RecordingMode.Continuous, installCamera.IsMultiplePortDevice, installCamera.IsMultipleViewDevice, ct);

            var camera = await toVapixDeviceConverter.ToVapixCameraAsync(installCamera);
            if (await actionRuleHelper.IsMultiStreamingSupportedAsync(camera))
            {
                // Listed after the defaults were written, so the low rule is created or updated
                // against the rules now on the device.
                var rulesOnDevice = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(onDevice, installCamera.SerialNumber, ct);
                await actionRuleService.CreateOrUpdateLowActionRuleAsync(onDevice, camera, true, rulesOnDevice, ct);
            }
        }

        /// <summary>
        /// Picks the device to query: the NVR, built from its serial number and credentials, for
        /// stream storage, otherwise the camera device itself. The listing task is returned without
        /// awaiting it here.
        /// </summary>
        private Task<IReadOnlyList<ActionRule>> GetActionRulesAsync(Device device, IStorageInformation storageInformation, CancellationToken ct)
        {
            Device onDevice;
            switch (storageInformation)
            {
                case StreamStorageInfo streamStorageInfo:
                    {
                        onDevice = deviceFactory.Create(streamStorageInfo.NvrDevice.SerialNumber, streamStorageInfo.NvrDevice.Credentials);
                        break;
                    }

                default:
                    {
                        onDevice = device;
                        break;
                    }
            }

            return actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(onDevice, device.SerialNumber, ct);
        }

        /// <summary>
        /// Applies the same choice as GetActionRulesAsync but returns the device; each call on
        /// stream storage builds a new device from the factory.
        /// </summary>
        private Device GetStorageDevice(IStorageInformation storageInformation, Camera camera)
        {
            switch (storageInformation)
            {
                case StreamStorageInfo streamStorageInfo:
                    {
                        return deviceFactory.Create(streamStorageInfo.NvrDevice.SerialNumber, streamStorageInfo.NvrDevice.Credentials);
                    }
                default:
                    {
                        return camera.Device;
                    }
            }
        }
    }
}
