/*
 * Builds and applies a camera's continuous-recording configuration from the state of a profile
 * dialog. UpdateContinuousRecordConfigurationAsync checks its arguments, builds a list of
 * configurations and passes that list to the inherited UpdateRecordConfigurationsAsync. The
 * builder reads the camera's current configurations and finds the continuous one and the
 * motion-or-custom one. It always emits a continuous configuration. It adds a second configuration
 * for the motion-or-custom rule only when schedules were edited or the inherited stream-profile
 * check reports a change. A recording group id is set only when a device other than the camera
 * records for it and that device reports the "recording-group" API.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    /// <summary>
    /// Continuous-recording variant of the settings service: the constructor forwards the shared
    /// dependencies to the base class and keeps the ones the builder needs.
    /// </summary>
    internal class ContinuousSettingsService : RecordingSettingsService, IContinuousSettingsService
    {
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IApiService apiService;

        public ContinuousSettingsService(ISelectedStorageService selectedStorageService,
            IRecordConfigurationService recordConfigurationService, IActionRuleService actionRuleService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDefaultStreamProfileService defaultStreamProfileService, IApiService apiService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache) : base(actionRuleService, recordConfigurationService, toVapixDeviceConverter,
            recordedVideoProviderService, deviceCapabilitiesCache)
        {
            this.selectedStorageService = selectedStorageService;
            this.recordConfigurationService = recordConfigurationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.apiService = apiService;
        }

        /// <inheritdoc />
        public async Task UpdateContinuousRecordConfigurationAsync(Camera camera,
            IProfileDialogViewModel profileDialogViewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(profileDialogViewModel);

            // The list is built before anything is written; its first entry is always the
            // continuous configuration, optionally followed by the motion-or-custom one.
            var recordConfigurations =
                await BuildContinuousConfigurationsAsync(profileDialogViewModel, camera);
            await UpdateRecordConfigurationsAsync(recordConfigurations, camera, profileDialogViewModel);
        }

        private async Task<List<CameraRecordConfiguration>> BuildContinuousConfigurationsAsync(
            IProfileDialogViewModel profileDialogViewModel, Camera camera)
        {
            var cameraRecordConfigurations =
                await recordConfigurationService.GetCameraRecordConfigurationAsync(camera, CancellationToken.None);
            // A camera with no continuous configuration yields null here, so the event
            // descriptions and enabled action rule names sent below are also null.
            var cameraRecordConfiguration =
                cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
            // The current camera record configuration for recording with motion or custom triggers 
            var pushConfiguration =
                cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());

            var conditionDescriptions = cameraRecordConfiguration?.ConditionDescriptions;

            // With schedules unchecked an empty id list is sent whatever ActiveScheduleIds holds,
            // but the weekly schedules below are still passed on.
            var activeScheduleIds =
                profileDialogViewModel.IsSchedulesChecked ? profileDialogViewModel.ActiveScheduleIds.ToList() : new List<string>();
            var weeklySchedules = profileDialogViewModel.Schedules.ToList();
            var eventDescriptions = conditionDescriptions?.ToList();

            RecordingGroupId? recordingGroupId = null;
            // The device that records for this camera; a different device from camera.Device means
            // another device records on the camera's behalf.
            var device = recordedVideoProviderService.GetDevice(camera.SerialNumber);
            if (device != camera.Device)
            {
                var isApiAvailable = await apiService.IsApiAvailableAsync(device, "recording-group", CancellationToken.None);
                if (isApiAvailable)
                {
                    var profileQuality =
                        defaultStreamProfileService.GetStreamProfileQuality(profileDialogViewModel.StreamProfile.Name);
                    // The group id combines the camera, the quality mapped from the selected
                    // stream profile's name, and Continuous mode; if the API is absent the id
                    // stays null.
                    recordingGroupId = RecordingGroupId.Create(camera, profileQuality, RecordingMode.Continuous);
                }
            }

            // The storage is looked up by camera id, and its VapixDiskId is used for both
            // configurations in the list.
            var storageId = await selectedStorageService.GetSelectedStorageAsync(camera.Id);

            // The continuous entry is always enabled, has no motion window and zero pre- and
            // post-buffer, and uses the recording device's serial number rather than the camera's.
            var configurations = new List<CameraRecordConfiguration>
            {
                new CameraRecordConfiguration(device.SerialNumber, RecordingType.Continuous,
                    profileDialogViewModel.StreamProfile, storageId.VapixDiskId, true, weeklySchedules,
                    motionDetectionWindow: null, activeScheduleIds, preBuffer: 0, postBuffer: 0, eventDescriptions,
                    enabledActionRuleNames: cameraRecordConfiguration?.EnabledActionRuleNames,
                    recordingGroupId: recordingGroupId)
            };

            // If we are updating the schedules, or the profile has been updated, we need to handle the possible PUSH-rule too.
            var hasBeenUpdated = HasStreamProfileBeenModified(profileDialogViewModel, pushConfiguration?.StreamProfile, out var streamProfile);

            // If no motion-or-custom configuration exists yet, the added entry falls back to
            // VideoMotion, disabled, with zero buffers, so a disabled rule is still sent;
            // streamProfile is the value returned through the out parameter of the check above.
            if (profileDialogViewModel.IsSchedulesUpdated || hasBeenUpdated)
            {
                // Align the schedules of the push rule
                var schedulesIds = ReplaceActiveScheduleIds(pushConfiguration?.ActiveScheduleIds,
                    profileDialogViewModel.EditedSchedules);
                // The condition descriptions, action rule names and recording group id are copied
                // from the push configuration, not from the continuous one or the group id computed
                // above.
                configurations.Add(new CameraRecordConfiguration(device.SerialNumber,
                    pushConfiguration?.RecordingType ?? RecordingType.VideoMotion,
                    streamProfile, storageId.VapixDiskId, pushConfiguration?.IsEnabled ?? false,
                    weeklySchedules, pushConfiguration?.MotionDetectionWindow, schedulesIds.ToList(),
                    pushConfiguration?.PreBuffer ?? 0, pushConfiguration?.PostBuffer ?? 0, pushConfiguration?.ConditionDescriptions?.ToList(),
                    enabledActionRuleNames: pushConfiguration?.EnabledActionRuleNames,
                    recordingGroupId: pushConfiguration?.RecordingGroupId));
            }

            return configurations;
        }
    }
}
