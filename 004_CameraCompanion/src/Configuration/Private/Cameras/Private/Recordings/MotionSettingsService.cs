/*
 * Builds and saves the recording configurations that follow from the motion recording profile
 * dialog for one camera. UpdateMotionRecordConfigurationAsync may first stop the running video
 * motion detection, then asks BuildMotionConfigurationsAsync for the new set and passes it to the
 * inherited UpdateRecordConfigurationsAsync. The build step reads the camera's current
 * configurations and turns the dialog's choices into one motion configuration. It adds a
 * continuous configuration only when the dialog changed its stream profile or schedules, so
 * untouched continuous settings are not in the list handed on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.Profiles;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.Recordings.Schedules;
using Common.Settings;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal class MotionSettingsService : RecordingSettingsService, IMotionSettingsService
    {
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IVmdApplicationService vmdApplicationService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IApiService apiService;

        public MotionSettingsService(
            IActionRuleService actionRuleService,
            ISelectedStorageService selectedStorageService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting,
            IRecordConfigurationService recordConfigurationService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IVmdApplicationService vmdApplicationService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDefaultStreamProfileService defaultStreamProfileService,
            IApiService apiService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache)
            : base(
                actionRuleService,
                recordConfigurationService,
                toVapixDeviceConverter,
                recordedVideoProviderService,
                deviceCapabilitiesCache)
        {
            this.selectedStorageService = selectedStorageService;
            this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
            // The same record configuration service also goes to the base constructor; this field
            // is what the build step uses to read the camera's current configurations.
            this.recordConfigurationService = recordConfigurationService;
            this.vmdApplicationService = vmdApplicationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.apiService = apiService;
        }

        /// <summary>
        /// Order matters: detection is stopped before the new configurations are written, and the
        /// old recording type from the motion selection view model tells the stop call which
        /// detection is running.
        /// </summary>
        public async Task UpdateMotionRecordConfigurationAsync(Camera camera, IProfileDialogViewModel profileDialogViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(profileDialogViewModel, nameof(profileDialogViewModel));

            RecordingType newRecordingType = profileDialogViewModel.SelectedRecordingType;
            RecordingType oldRecordingType = profileDialogViewModel.MotionSelectionControlViewModel.CurrentRecordingType;

            // Only a switch to PIR motion stops detection; any other new type goes straight to
            // building.
            if (newRecordingType == RecordingType.PirMotion)
            {
                // We want to stop the running VMD only
                await vmdApplicationService.StopAsync(camera.Device, oldRecordingType, System.Threading.CancellationToken.None);
            }

            // The built list is handed to the inherited update together with the dialog view
            // model.
            IList<CameraRecordConfiguration> motionConfigurations = await BuildMotionConfigurationsAsync(profileDialogViewModel, camera, newRecordingType);
            await UpdateRecordConfigurationsAsync(motionConfigurations, camera, profileDialogViewModel);
        }

        /// <summary>
        /// Returns the motion configuration first, followed by a continuous one when the stream
        /// profile or schedules changed, so the list holds one or two entries.
        /// </summary>
        private async Task<List<CameraRecordConfiguration>> BuildMotionConfigurationsAsync(IProfileDialogViewModel profileDialogViewModel, Camera camera, RecordingType newRecordingType)
        {
            var cameraRecordConfigurations = await recordConfigurationService.GetCameraRecordConfigurationAsync(camera, System.Threading.CancellationToken.None);
            var continuousConfiguration = cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
            // Takes the first entry whose type is motion or custom; its condition descriptions and
            // enabled action rule names carry over into the new motion entry, and both stay null
            // when no such entry exists.
            var motionConfiguration = cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
            var conditionDescriptions = motionConfiguration?.ConditionDescriptions;
            // With schedules unchecked the motion entry gets an empty active list instead of the
            // dialog's selection, while the full schedule list is still passed along.
            var activeScheduleIds = profileDialogViewModel.IsSchedulesChecked ? profileDialogViewModel.ActiveScheduleIds.ToList() : new List<string>();
            var schedules = profileDialogViewModel.Schedules.ToList();
            var descriptions = conditionDescriptions != null ? conditionDescriptions.ToList() : null;

            // Stays null unless the device providing recorded video is a different device from the
            // camera and reports the recording-group API; only then is a group id made from the
            // camera, the quality of the chosen stream profile and motion mode.
            RecordingGroupId? recordingGroupId = null;
            var recordedVideoProvider = recordedVideoProviderService.GetDevice(camera.SerialNumber);
            if (recordedVideoProvider != camera.Device && await apiService.IsApiAvailableAsync(recordedVideoProvider, "recording-group", System.Threading.CancellationToken.None))
            {
                StreamProfileQuality previousQuality = defaultStreamProfileService.GetStreamProfileQuality(profileDialogViewModel.StreamProfile.Name);
                recordingGroupId = RecordingGroupId.Create(camera, previousQuality, RecordingMode.Motion);
            }

            // A camera without a selected storage gives a null disk id in both entries.
            var selectedStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);

            // The motion entry is always enabled, takes its pre and post buffer lengths from the
            // default motion buffer setting, and is keyed by the recorded video provider's serial
            // number rather than the camera's.
            var newConfigurations = new List<CameraRecordConfiguration>
            {
                new CameraRecordConfiguration(
                    recordedVideoProvider.SerialNumber,
                    newRecordingType,
                    profileDialogViewModel.StreamProfile,
                    selectedStorage?.VapixDiskId,
                    true,
                    schedules,
                    null,
                    activeScheduleIds,
                    defaultMotionBuffersSetting.Value.PreBuffer,
                    defaultMotionBuffersSetting.Value.PostBuffer,
                    descriptions,
                    motionConfiguration?.EnabledActionRuleNames,
                    recordingGroupId)
            };

            // The single | evaluates both sides; HasStreamProfileBeenModified also supplies,
            // through its out parameter, the stream profile used for the continuous entry.
            if (HasStreamProfileBeenModified(profileDialogViewModel, continuousConfiguration?.StreamProfile, out var recordableStreamProfile) | profileDialogViewModel.IsSchedulesUpdated)
            {
                // The existing continuous active schedule ids are reworked against the edited
                // schedules by the inherited ReplaceActiveScheduleIds; the continuous entry keeps
                // its previous enabled flag, is disabled when no continuous configuration existed,
                // and uses zero buffers.
                var activeScheduleIdsForContinuous = ReplaceActiveScheduleIds(continuousConfiguration?.ActiveScheduleIds, profileDialogViewModel.EditedSchedules);
                newConfigurations.Add(
                    new CameraRecordConfiguration(
                        recordedVideoProvider.SerialNumber,
                        RecordingType.Continuous,
                        recordableStreamProfile,
                        selectedStorage?.VapixDiskId,
                        continuousConfiguration?.IsEnabled ?? false,
                        schedules,
                        null,
                        activeScheduleIdsForContinuous.ToList(),
                        0,
                        0,
                        continuousConfiguration?.ConditionDescriptions?.ToList(),
                        continuousConfiguration?.EnabledActionRuleNames,
                        continuousConfiguration?.RecordingGroupId));
            }

            return newConfigurations;
        }
    }
}
