/*
 * Reads and writes a camera's recording setup, which is stored as recording action rules and
 * stream profiles on the recorded video provider device (rvp) and on the camera's own device.
 * Reading converts the camera to its VAPIX form and fetches its stream profiles. It upgrades old
 * rules and profiles when required, then parses the rules into scheduled configurations and
 * enriches each with its stream profile, the provider's schedules and a motion detection window.
 * Writing pushes stream profiles to the provider (when it is a separate device) and to the camera
 * before handing the schedule to the scheduled recording service. Problems found while reading
 * surface as RepairableConfigurationException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.Schedules;
using Common.Extensions;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// The provider device is looked up by serial number in each public method rather than cached,
    /// so every call uses whatever the provider service returns at that moment.
    /// </summary>
    internal class RecordConfigurationService : IRecordConfigurationService
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IRecordScheduleService recordScheduleService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IActionRuleService actionRuleService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IConfigurationErrorValidator configurationErrorValidator;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public RecordConfigurationService(IScheduledRecordingService scheduledRecordingService, 
                                            IRecordScheduleService recordScheduleService, 
                                            IStreamProfileService streamProfileService,
                                            IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService, 
                                            IMotionDetectionService motionDetectionService, 
                                            IActionRuleService actionRuleService, 
                                            IToVapixDeviceConverter toVapixDeviceConverter, 
                                            IConfigurationService configurationService, 
                                            IRefreshDeviceOperation refreshDeviceOperation, 
                                            IConfigurationErrorValidator configurationErrorValidator, 
                                            IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.recordScheduleService = recordScheduleService;
            this.streamProfileService = streamProfileService;
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
            this.motionDetectionService = motionDetectionService;
            this.actionRuleService = actionRuleService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.configurationErrorValidator = configurationErrorValidator;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }
        
        /// <summary>
        /// Returns one configuration per parsed recording rule. With no rules it returns an empty
        /// list, unless the default stream profiles are missing, in which case it throws
        /// RepairableConfigurationException.
        /// </summary>
        public async Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // Materialised once because the same list is passed to the upgrade check and then
            // either replaced or reused when building configurations.
            var streamProfiles = (await streamProfileService.GetNewAndOldStreamProfilesAsync(vapixCamera, ct)).ToReadOnlyList();

            // The provider device holds the action rules; rules are listed from it for this
            // camera's serial number.
            var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);

            IReadOnlyList<ActionRule> actionRules;

            // After an upgrade, both the rules and the profiles are re-read from the devices.
            // Without one, the profiles fetched above are kept and only the rules are listed.
            if (actionRuleStreamProfileUpgradeService.IsUpgradeNeeded(vapixCamera, streamProfiles))
            {
                var rulesAndProfiles = await UpgradeProfilesAndRulesAsync(rvp, vapixCamera, streamProfiles, ct);
                streamProfiles = rulesAndProfiles.StreamProfiles.ToReadOnlyList();
                actionRules = rulesAndProfiles.ActionRules.ToReadOnlyList();
            }
            else
            {
                actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(rvp, camera.SerialNumber, ct);
            }
                        
            var recordConfigurations = await scheduledRecordingService.ParseToRecordConfigurationsAsync(vapixCamera.Device.SerialNumber, actionRules, 
                                                                                                        camera.VideoSourceIndex, 
                                                                                                        vapixCamera.IsMultiplePortDevice, 
                                                                                                        vapixCamera.IsMultipleViewDevice);

            // Materialised here because the builder both tests the configurations for emptiness
            // and iterates them.
            return await BuildCameraRecordConfigsAsync(vapixCamera, actionRules, streamProfiles, recordConfigurations.ToReadOnlyList(), ct);
        }

        /// <summary>
        /// Applies the configurations one at a time with isStorageUpdated set to true; an exception
        /// stops the remaining ones. Unlike SetCameraRecordConfigurationsAsync, it neither catches
        /// CameraRemovedException nor starts a device refresh.
        /// </summary>
        public async Task SetCameraRecordConfigurationStorageAsync(Camera camera, IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations, DeviceCapabilities deviceCapabilities)
        {
            foreach (var cameraRecordConfig in cameraRecordConfigurations)
            {
                await SetCameraRecordConfigurationAsync(camera, cameraRecordConfig, deviceCapabilities, isStorageUpdated: true);
            }
        }

        /// <summary>
        /// StorageId must be non-null. The stream profile is written to the devices before the
        /// schedule, because the scheduled configuration refers to the profile only by name. All
        /// device calls use CancellationToken.None, so this cannot be cancelled.
        /// </summary>
        public async Task SetCameraRecordConfigurationAsync(Camera camera, CameraRecordConfiguration cameraRecordConfiguration, DeviceCapabilities deviceCapabilities, bool isStorageUpdated)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(cameraRecordConfiguration, nameof(cameraRecordConfiguration));
            Parameter.RequiresNotNull(cameraRecordConfiguration.StorageId, nameof(cameraRecordConfiguration.StorageId));

            var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);

            // When the provider is another device than the camera, the profile is written there as
            // well, so both devices are updated; otherwise the single write below covers both.
            if (rvp != camera.Device)
            {
                await streamProfileService.UpdateStreamProfileAsync(rvp, cameraRecordConfiguration.StreamProfile, CancellationToken.None)
                                          .ConfigureAwait(false);
            }
            await streamProfileService.UpdateStreamProfileAsync(camera.Device, cameraRecordConfiguration.StreamProfile, CancellationToken.None)
                                      .ConfigureAwait(false);

            var scheduledRecordConfiguration = new ScheduledRecordConfiguration(
                cameraRecordConfiguration.RecordingType,
                cameraRecordConfiguration.StorageId, 
                cameraRecordConfiguration.IsEnabled, 
                cameraRecordConfiguration.StreamProfile.Name, 
                cameraRecordConfiguration.ActiveScheduleIds, 
                cameraRecordConfiguration.PreBuffer, 
                cameraRecordConfiguration.PostBuffer,
                cameraRecordConfiguration.ConditionDescriptions,
                cameraRecordConfiguration.RecordingGroupId);
            // Converted after the profile writes; the converted camera and the provider are both
            // handed to the scheduled recording service.
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            await scheduledRecordingService.SetScheduledRecordConfigurationAsync(rvp, vapixCamera,
                                                                                 deviceCapabilities,
                                                                                 scheduledRecordConfiguration,
                                                                                 cameraRecordConfiguration.MotionDetectionWindow, 
                                                                                 isStorageUpdated, 
                                                                                 CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes one of two paths. With stream profile parameters, all profiles are written first
        /// and recording is then restarted through SetScheduleConfigurationAsync. Without them,
        /// each configuration is set individually with isStorageUpdated false.
        /// </summary>
        public async Task SetCameraRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations, Camera camera, DeviceCapabilities deviceCapabilities, UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(recordConfigurations, nameof(recordConfigurations));

            Log.Info("Set record configuration camera for {0}, video source {1}", camera.SerialNumber, camera.VideoSourceIndex);

            if (streamProfileParameters != null)
            {
                await UpdateStreamProfilesAndRestartRecordingAsync(recordConfigurations, streamProfileParameters, deviceCapabilities);
            }
            else
            {
                // A removed camera is only logged, and any configurations after the failing one
                // are skipped. This catch covers only the per-configuration path.
                try
                {
                    foreach (var cameraRecordConfig in recordConfigurations)
                    {
                        await SetCameraRecordConfigurationAsync(camera, cameraRecordConfig, deviceCapabilities, isStorageUpdated: false);
                    }
                }
                catch (CameraRemovedException)
                {
                    Log.Error("The camera ({0}) was removed during record configuration", camera.SerialNumber);
                }
            }

            // The device refresh is started but not awaited, so this method returns before the
            // refresh finishes.
            configurationService.ConfigureDeviceAsync(camera.SerialNumber, refreshDeviceOperation).FailOnFaulted();
        }

        /// <summary>
        /// Order matters: profiles go to the provider (when separate), then to the camera, and only
        /// then is recording restarted so the restarted rules find their profiles.
        /// </summary>
        private async Task UpdateStreamProfilesAndRestartRecordingAsync(IEnumerable<CameraRecordConfiguration> recordConfigurations, UpdateStreamProfileParameters streamProfileParameters, DeviceCapabilities deviceCapabilities)
        {
            if (streamProfileParameters.Camera.Device != streamProfileParameters.RecordedVideoProvider)
            {
                await SetProfilesAsync(streamProfileParameters.RecordedVideoProvider, streamProfileParameters.StreamProfiles);
            }
            await SetProfilesAsync(streamProfileParameters.Camera.Device, streamProfileParameters.StreamProfiles);

            await RestartRecordingAsync(streamProfileParameters, recordConfigurations, deviceCapabilities);
        }

        /// <summary>
        /// Writes the profiles sequentially; a failure stops the remaining writes.
        /// </summary>
        private async Task SetProfilesAsync(Device onDevice, IEnumerable<StreamProfile> streamProfiles)
        {
            foreach (var streamProfile in streamProfiles)
            {
                await streamProfileService.UpdateStreamProfileAsync(onDevice, streamProfile, CancellationToken.None);
            }
        }

        /// <summary>
        /// Each configuration is rewritten in turn with the same stream profile parameters and
        /// device capabilities.
        /// </summary>
        private async Task RestartRecordingAsync(UpdateStreamProfileParameters streamProfileParameters, IEnumerable<CameraRecordConfiguration> recordConfigurations, DeviceCapabilities deviceCapabilities)
        {
            Log.Info("Restarting recording streams on camera {0}", streamProfileParameters.Camera.SerialNumber);
            foreach (var recordConfiguration in recordConfigurations)
            {
                await scheduledRecordingService.SetScheduleConfigurationAsync(recordConfiguration, deviceCapabilities,
                                                                              streamProfileParameters, CancellationToken.None); 
            }
        }

        /// <summary>
        /// Lists the rules from onDevice, then asks the upgrade service to upgrade them. If it
        /// reports no upgrade, the freshly listed rules are returned with the profiles passed in.
        /// Otherwise the low action rules are updated and both lists are re-read.
        /// </summary>
        private async Task<RulesAndProfiles> UpgradeProfilesAndRulesAsync(Device onDevice, VapixCamera camera, IReadOnlyList<StreamProfile> streamProfiles, CancellationToken ct)
        {
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(onDevice, camera.Device.SerialNumber, ct);
            var needUpgrade = await actionRuleStreamProfileUpgradeService.UpgradeAsync(onDevice, camera, actionRules, streamProfiles, ct);
            if (!needUpgrade) return new RulesAndProfiles(actionRules, streamProfiles);

            await actionRuleService.UpdateLowActionRulesIfPresentAsync(onDevice, camera, ct, null);
            return await RetrieveUpdatedActionRulesAndStreamProfilesAsync(onDevice, camera, ct);
        }

        /// <summary>
        /// Re-reads both lists so the caller sees the devices' state after the upgrade, not the
        /// pre-upgrade lists.
        /// </summary>
        private async Task<RulesAndProfiles> RetrieveUpdatedActionRulesAndStreamProfilesAsync(Device onDevice, VapixCamera camera, CancellationToken ct)
        {
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(onDevice, camera.Device.SerialNumber, ct);
            var streamProfiles = await streamProfileService.GetNewAndOldStreamProfilesAsync(camera, ct);
            return new RulesAndProfiles(actionRules, streamProfiles);
        }

        /// <summary>
        /// For a non-empty input, each scheduled configuration becomes one
        /// CameraRecordConfiguration. All of them share the same schedule list and the same list of
        /// enabled rule names. For example, rules A (enabled) and B (disabled) give every
        /// configuration the names list ["A"].
        /// </summary>
        private async Task<IEnumerable<CameraRecordConfiguration>> BuildCameraRecordConfigsAsync(VapixCamera camera, IReadOnlyList<ActionRule> actionRules, IReadOnlyList<StreamProfile> streamProfiles, IReadOnlyList<ScheduledRecordConfiguration> recordConfigurations, CancellationToken ct)
        {
            var cameraRecordConfigurations = new List<CameraRecordConfiguration>();

            if (!recordConfigurations.Any())
            {
                if (await configurationErrorValidator.IsDefaultStreamProfilesMissingAsync(camera, streamProfiles))
                {
                    Log.Warn("Stream profile missing on camera {0} video source {1}", camera, camera.VideoSourceIndex);
                    throw new RepairableConfigurationException("Stream profile is missing");
                }

                return cameraRecordConfigurations;
            }

            // Schedules are read from the provider device, not from the camera.
            var rvp = recordedVideoProviderService.GetDevice(camera.Device.SerialNumber);

            // Listed once and shared by every configuration built below.
            var schedules = await recordScheduleService.ListRecordSchedulesAsync(rvp, ct);

            var enabledActionRuleNames = actionRules.Where(rule => rule.IsEnabled).Select(rule => rule.Name).ToList();

            foreach (var configuration in recordConfigurations)
            {
                // Any configuration with an invalid or absent profile throws, so the whole result
                // is lost rather than returning a partial list.
                var streamProfile = await ExtractStreamProfileAsync(camera, streamProfiles, configuration);
                var motionDetectionWindow = await GetMotionDetectionWindowAsync(camera, configuration, ct);

                cameraRecordConfigurations.Add(new CameraRecordConfiguration(
                                                    rvp.SerialNumber, 
                                                    configuration.RecordingType, 
                                                    streamProfile, 
                                                    configuration.StorageId, 
                                                    configuration.IsEnabled,
                                                    schedules,
                                                    motionDetectionWindow, 
                                                    configuration.ActiveScheduleIds, 
                                                    configuration.PreBuffer,
                                                    configuration.PostBuffer,
                                                    configuration.ConditionDescriptions,
                                                    enabledActionRuleNames,
                                                    configuration.RecordingGroupId));
            }

            return cameraRecordConfigurations;
        }

        /// <summary>
        /// Applies two checks in order. First the validator must accept the profile name; then a
        /// profile with exactly that name must be in the list. The comparison uses string.Equals,
        /// so it is case-sensitive. Either failure throws RepairableConfigurationException.
        /// </summary>
        private async Task<StreamProfile> ExtractStreamProfileAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, ScheduledRecordConfiguration configuration)
        {
            var profileName = configuration.StreamProfileName;
            if (!await configurationErrorValidator.IsValidStreamProfileNameAsync(camera, profileName))
            {
                Log.Warn("Action rule for {0} using non-ACC profile {1} on camera {2}:{3} - video source {4}", configuration.RecordingType, profileName, camera.Address, camera.Port, camera.VideoSourceIndex);
                throw new RepairableConfigurationException("Action rule using wrong stream profile");
            }

            var matchingStreamProfile = streamProfiles.FirstOrDefault(profile => profile.Name.Equals(profileName));
            if (matchingStreamProfile == null)
            {
                Log.Warn("Stream profile {0} missing on camera {1}:{2} video source {3}", profileName, camera.Address, camera.Port, camera.VideoSourceIndex);
                throw new RepairableConfigurationException("Stream profile is missing");
            }

            return matchingStreamProfile;
        }

        /// <summary>
        /// Returns null for a null configuration and for the None and CustomTrigger types. Every
        /// other type gets the camera's default motion detection window, not one read from the
        /// rule.
        /// </summary>
        private async Task<MotionDetectionWindow> GetMotionDetectionWindowAsync(VapixCamera camera, ScheduledRecordConfiguration recordConfiguration, CancellationToken ct)
        {
            if(recordConfiguration == null || recordConfiguration.RecordingType == RecordingType.None || 
                                              recordConfiguration.RecordingType == RecordingType.CustomTrigger)
            {
                return null;
            }

            return await motionDetectionService.GetDefaultMotionDetectionWindowAsync(camera, ct);
        }

        /// <summary>
        /// Pairs the rule and profile sequences returned by the upgrade path. It stores the
        /// references it is given as they are.
        /// </summary>
        private class RulesAndProfiles
        {
            public RulesAndProfiles(IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles)
            {
                ActionRules = actionRules;
                StreamProfiles = streamProfiles;
            }

            public IEnumerable<StreamProfile> StreamProfiles { get; }
            public IEnumerable<ActionRule> ActionRules { get; }
        }
    }
}
