using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    /// <summary>
    /// Shared part of the continuous and motion settings services: writes the record
    /// configurations built from the profile dialog, with the dialog's edited stream profiles
    /// when its video settings were opened.
    /// </summary>
    internal abstract class RecordingSettingsService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;

        protected RecordingSettingsService(IActionRuleService actionRuleService,
            IRecordConfigurationService recordConfigurationService, IToVapixDeviceConverter toVapixDeviceConverter,
            IRecordedVideoProviderService recordedVideoProviderService, IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.actionRuleService = actionRuleService;
            this.recordConfigurationService = recordConfigurationService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        protected async Task UpdateRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations,
            Camera camera, IProfileDialogViewModel profileDialogViewModel)
        {
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
            var streamProfileParameters = await BuildStreamProfileParametersAsync(camera, profileDialogViewModel);
            await recordConfigurationService.SetCameraRecordConfigurationsAsync(recordConfigurations, camera,
                deviceCapabilities, streamProfileParameters);
        }

        /// <summary>
        /// The other configuration's profile is modified when the dialog holds a profile of the same
        /// name with other settings; that edited profile is given out. Without a current profile the
        /// dialog's profile is given out, unmodified.
        /// </summary>
        protected static bool HasStreamProfileBeenModified(IProfileDialogViewModel profileDialogViewModel,
            StreamProfile currentStreamProfile, out StreamProfile streamProfile)
        {
            if (currentStreamProfile == null)
            {
                streamProfile = profileDialogViewModel.StreamProfile;
                return false;
            }

            var editedProfile = GetDialogStreamProfiles(profileDialogViewModel)
                .FirstOrDefault(p => p.Name == currentStreamProfile.Name);
            if (editedProfile == null || IsSameSettings(editedProfile, currentStreamProfile))
            {
                streamProfile = currentStreamProfile;
                return false;
            }

            streamProfile = editedProfile;
            return true;
        }

        /// <summary>
        /// Applies the dialog's schedule edits (oldest first) to the active schedule ids: an edited
        /// schedule's id is replaced by its new id, a deleted one (no new id) is dropped.
        /// </summary>
        protected static IEnumerable<string> ReplaceActiveScheduleIds(IEnumerable<string> activeScheduleIds,
            IEnumerable<ScheduleEdit> scheduleEdits)
        {
            var ids = (activeScheduleIds ?? Enumerable.Empty<string>()).ToList();
            foreach (var edit in (scheduleEdits ?? Enumerable.Empty<ScheduleEdit>()).OrderBy(e => e.EditTimestamp))
            {
                var index = edit.OldId == null ? -1 : ids.IndexOf(edit.OldId);
                if (index < 0)
                {
                    continue;
                }

                if (edit.NewId == null)
                {
                    ids.RemoveAt(index);
                }
                else
                {
                    ids[index] = edit.NewId;
                }
            }

            return ids;
        }

        /// <summary>
        /// Null when the video settings of the dialog were never opened: each configuration is
        /// then written on its own, with the profiles the device already has.
        /// </summary>
        private async Task<UpdateStreamProfileParameters> BuildStreamProfileParametersAsync(Camera camera,
            IProfileDialogViewModel profileDialogViewModel)
        {
            var videoSettings = profileDialogViewModel.VideoSettingsDialogViewModel;
            if (videoSettings == null)
            {
                return null;
            }

            var recordedVideoProvider = recordedVideoProviderService.GetDevice(camera.SerialNumber);
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var isLowActionRulePresent = await actionRuleService.IsLowActionRulePresentAsync(recordedVideoProvider,
                vapixCamera, CancellationToken.None);

            return new UpdateStreamProfileParameters
            {
                StreamProfiles = GetDialogStreamProfiles(profileDialogViewModel).ToList(),
                Camera = camera,
                VapixCamera = vapixCamera,
                RecordedVideoProvider = recordedVideoProvider,
                IsMultistreamingEnabled = videoSettings.IsMultistreamingEnabled,
                // The low rule is switched when dual streaming is turned on or off in the dialog.
                IsSwitchingLowActionRuleOnOrOff = isLowActionRulePresent != videoSettings.IsMultistreamingEnabled
            };
        }

        private static IEnumerable<StreamProfile> GetDialogStreamProfiles(IProfileDialogViewModel profileDialogViewModel)
        {
            var videoSettings = profileDialogViewModel.VideoSettingsDialogViewModel;
            var profiles = videoSettings == null
                ? new[] { profileDialogViewModel.StreamProfile }
                : new[] { videoSettings.GetNewHighStreamProfile(), videoSettings.GetNewLowStreamProfile() };
            return profiles.Where(p => p != null);
        }

        private static bool IsSameSettings(StreamProfile first, StreamProfile second)
        {
            return first.FrameRate == second.FrameRate
                   && first.VideoResolution.Equals(second.VideoResolution)
                   && first.VideoEncoding == second.VideoEncoding
                   && first.GopLength == second.GopLength
                   && first.ZipStreamSettings?.Strength == second.ZipStreamSettings?.Strength;
        }
    }
}
