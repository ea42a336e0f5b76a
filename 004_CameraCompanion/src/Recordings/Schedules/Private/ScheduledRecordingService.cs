/*
 * Turns a camera's scheduled recording settings into action rules on a device, and reads such
 * rules back into at most a continuous and a motion configuration. Every write path ends in the
 * private UpdateRecordConfigurationAsync, which either rebuilds the rules through the public
 * UpdateRecordConfigurationAsync or only disables the rule named for the recording type. A rebuild
 * resolves a VapixCamera, prepares the motion detection window, installs or converts motion
 * detection applications, reads rule templates and event topics, builds one rule per schedule id,
 * writes them, and then refreshes any low action rules. The class keeps no state of its own beyond
 * the injected services, which are set once in the constructor.
 */
using Axis.Core.Logging;

namespace CameraCompanion.Recordings.Schedules.Private
{
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.ActionRules;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;
    using CameraCompanion.Recordings.RecordedVideoProvider;
    using CameraCompanion.Wrappers.Vapix.ActionRules;
    using CameraCompanion.Wrappers.Vapix.Application;
    using global::Common.Extensions;
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.ActionRules;
    using System.Linq;
    using Axis.Vapix.ActionRules.Events;
    using System.Collections.Generic;
    using Recordings.RecordingGroups;
    using CameraCompanion.Media.StreamProfiles;

    internal class ScheduledRecordingService : IScheduledRecordingService
    {
        private readonly IRecordActionRuleBuilder actionRuleBuilder;
        private readonly IRecordActionRuleParser actionRuleParser;
        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
        private readonly IActionRuleService actionRuleService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;
        private readonly IVmdApplicationService vmdApplicationService;
        private readonly IConvertActionRulesService convertActionRulesService;
        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly ICameraService cameraService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IVmdInstallationService vmdInstallationService;

        /// <summary>
        /// Stores the services without null checks, so a missing dependency only shows up when a
        /// method that uses it runs.
        /// </summary>
        public ScheduledRecordingService(
            IRecordActionRuleBuilder actionRuleBuilder,
            IRecordActionRuleParser actionRuleParser,
            IRecordActionRuleNameBuilder actionRuleNameBuilder,
            IActionRuleService actionRuleService,
            IMotionDetectionService motionDetectionService,
            IActionRuleClientWrapper actionRuleClientWrapper,
            IVmdApplicationService vmdApplicationService,
            IConvertActionRulesService convertActionRulesService,
            IApplicationClientWrapper applicationClientWrapper,
            ICameraService cameraService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IVmdInstallationService vmdInstallationService)
        {
            this.actionRuleBuilder = actionRuleBuilder;
            this.actionRuleParser = actionRuleParser;
            this.actionRuleNameBuilder = actionRuleNameBuilder;
            this.actionRuleService = actionRuleService;
            this.motionDetectionService = motionDetectionService;
            this.actionRuleClientWrapper = actionRuleClientWrapper;
            this.vmdApplicationService = vmdApplicationService;
            this.convertActionRulesService = convertActionRulesService;
            this.applicationClientWrapper = applicationClientWrapper;
            this.cameraService = cameraService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.vmdInstallationService = vmdInstallationService;
        }

        /// <summary>
        /// Parses the given rules twice, once for a continuous rule and once for a motion rule, and
        /// keeps only the non-null results. The list therefore holds zero, one or two entries, with
        /// the continuous configuration always ahead of the motion one.
        /// </summary>
        public async Task<IEnumerable<ScheduledRecordConfiguration>> ParseToRecordConfigurationsAsync(
            string deviceSerialNumber,
            IEnumerable<ActionRule> actionRules,
            uint videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            Parameter.RequiresNotNull(actionRules);
            var result = new List<ScheduledRecordConfiguration>();

            ScheduledRecordConfiguration continuousRecord = await actionRuleParser
                .ParseContinuousActionRuleAsync(deviceSerialNumber, actionRules, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            if (continuousRecord != null)
            {
                result.Add(continuousRecord);
            }

            ScheduledRecordConfiguration motionRecord = await actionRuleParser
                .ParseMotionActionRuleAsync(deviceSerialNumber, actionRules, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            if (motionRecord != null)
            {
                result.Add(motionRecord);
            }
            return result;
        }

        /// <summary>
        /// Passes its arguments unchanged to the private update. Here onDevice is the device whose
        /// rules are listed and written, which need not be the camera's own device.
        /// </summary>
        public async Task SetScheduledRecordConfigurationAsync(
            Device onDevice,
            VapixCamera camera,
            DeviceCapabilities deviceCapabilities,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            MotionDetectionWindow motionDetectionWindow,
            bool isStorageUpdated,
            CancellationToken ct)
        {
            await UpdateRecordConfigurationAsync(onDevice, camera, deviceCapabilities, scheduledRecordConfiguration, motionDetectionWindow, isStorageUpdated, ct);
        }

        /// <summary>
        /// Builds a ScheduledRecordConfiguration and a ScheduledRecordParameters from the camera
        /// configuration and the stream profile parameters, then runs the parameter-based overload.
        /// On this path IsStorageUpdated is always false.
        /// </summary>
        public async Task SetScheduleConfigurationAsync(
            CameraRecordConfiguration cameraRecordConfiguration,
            DeviceCapabilities deviceCapabilities,
            UpdateStreamProfileParameters streamProfileParameters,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameraRecordConfiguration);
            Parameter.RequiresNotNull(streamProfileParameters);

            // StreamProfile.Name is read during this build, so the camera configuration must carry
            // a stream profile.
            var scheduledRecordConfiguration = BuildScheduledRecordConfiguration(cameraRecordConfiguration);

            var scheduleRecordParameters = BuildScheduleRecordParameters(
                cameraRecordConfiguration,
                streamProfileParameters,
                scheduledRecordConfiguration);

            await SetScheduledRecordConfigurationAsync(scheduleRecordParameters, deviceCapabilities, ct);
        }

        /// <summary>
        /// Looks up the recorded video provider device by the camera's serial number and uses it as
        /// the target device for every rule read and write in this call.
        /// </summary>
        public async Task SetScheduledRecordConfigurationAsync(
            ScheduledRecordParameters scheduleParameters,
            DeviceCapabilities deviceCapabilities,
            CancellationToken ct)
        {
            var rvp = recordedVideoProviderService.GetDevice(scheduleParameters.VapixDevice.Device.SerialNumber);

            await UpdateRecordConfigurationAsync(
                rvp,
                scheduleParameters.VapixDevice,
                deviceCapabilities,
                scheduleParameters.ScheduledRecordConfiguration,
                scheduleParameters.MotionDetectionWindow,
                scheduleParameters.IsStorageUpdated,
                ct);

            // The low action rule is touched only when the low switch was flipped on or off. All
            // recording rules on the device are listed first and passed in, so the
            // create-or-update call works from the current set of rules.
            if (scheduleParameters.HasLowSwitchChanged)
            {
                // These two calls use CancellationToken.None instead of ct, so cancelling ct after
                // the main update has finished does not stop the low rule update.
                var ruleList = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(
                    rvp,
                    scheduleParameters.VapixDevice.Device.SerialNumber,
                    CancellationToken.None);

                await actionRuleService.CreateOrUpdateLowActionRuleAsync(
                    rvp,
                    scheduleParameters.VapixDevice,
                    scheduleParameters.IsMultistreamingEnabled,
                    ruleList,
                    CancellationToken.None);
            }
        }

        /// <summary>
        /// Full rebuild of the recording rules for one camera video source. The optional window
        /// applies only to VideoMotion recordings. When isStorageUpdated is true, the
        /// configuration's storage id is also passed to the low action rules.
        /// </summary>
        public async Task UpdateRecordConfigurationAsync(
            Device onDevice,
            Device cameraDevice,
            DeviceCapabilities deviceCapabilities,
            int videoSourceIndex,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            CancellationToken ct,
            MotionDetectionWindow motionDetectionWindow = null,
            bool isStorageUpdated = false)
        {
            // Builds the VapixCamera that the window, application and low rule steps need from the
            // device, the source index and the port and view flags.
            VapixCamera vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(
                cameraDevice,
                (uint)videoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice);

            // The window stays null for every recording type except VideoMotion, so window?.Id
            // gives the builder a null window id for continuous and VMD types.
            MotionDetectionWindow window = await GetNewMotionDetectionWindowAsync(vapixCamera, scheduledRecordConfiguration, motionDetectionWindow, ct);

            // Application installation and conversion run before templates and event topics are
            // read from the device.
            await ConfigureAcapsIfNeededAsync(vapixCamera, deviceCapabilities, scheduledRecordConfiguration, ct);

            // Templates and event topics are read from onDevice, not from the camera device. The
            // rule builder receives them as the supported actions and available conditions.
            var actionRuleTemplates = await actionRuleService.GetActionRuleTemplateIdsAsync(onDevice, ct);

            IList<Topic> conditions = await actionRuleClientWrapper.GetEventDescriptionsAsync(onDevice, ct);

            // The pre- and post-buffer values of the configuration are passed on to the rule builder.
            var actionRules = CreateActionRules(
                cameraDevice.SerialNumber,
                videoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice,
                conditions,
                actionRuleTemplates,
                scheduledRecordConfiguration.RecordingType,
                scheduledRecordConfiguration.ActiveScheduleIds,
                scheduledRecordConfiguration.StorageId,
                scheduledRecordConfiguration.StreamProfileName,
                scheduledRecordConfiguration.IsEnabled,
                window?.Id,
                scheduledRecordConfiguration.ConditionDescriptions,
                scheduledRecordConfiguration.RecordingGroupId,
                scheduledRecordConfiguration.PreBuffer,
                scheduledRecordConfiguration.PostBuffer);

            // The rules are written first, and only then are existing low action rules updated.
            await actionRuleService.UpdateActionRulesAsync(onDevice, actionRules, ct);

            // Storage id is forwarded only on a storage update. For example, isStorageUpdated true
            // with StorageId "x" passes "x", while false passes null, which is also what the
            // disable path uses.
            await actionRuleService.UpdateLowActionRulesIfPresentAsync(
                onDevice,
                vapixCamera,
                ct,
                isStorageUpdated ? scheduledRecordConfiguration.StorageId : null);
        }

        /// <summary>
        /// Each of the Vmd2, Vmd3, Vmd4 and VmdUniversal types first installs the latest supported
        /// VMD application for the device's capabilities. The conversion step runs for every
        /// recording type, but it only does anything for Vmd4 and Vmd3.
        /// </summary>
        private async Task ConfigureAcapsIfNeededAsync(
            VapixCamera vapixCamera,
            DeviceCapabilities deviceCapabilities,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            CancellationToken ct)
        {
            if (scheduledRecordConfiguration.RecordingType == RecordingType.Vmd2 ||
                scheduledRecordConfiguration.RecordingType == RecordingType.Vmd3 ||
                scheduledRecordConfiguration.RecordingType == RecordingType.Vmd4 ||
                scheduledRecordConfiguration.RecordingType == RecordingType.VmdUniversal)
            {
                await vmdInstallationService.InstallLatestSupportedVmdAsync(
                    vapixCamera.Device,
                    deviceCapabilities,
                    ct);
            }

            await ConvertConfigurationAndStopOldAcapAsync(vapixCamera, scheduledRecordConfiguration.RecordingType, ct);
        }

        /// <summary>
        /// Returns null unless the type is VideoMotion. For VideoMotion it gets the camera's
        /// window, creating a default one if none exists, and then writes the caller's window to
        /// the device if that window differs.
        /// </summary>
        private async Task<MotionDetectionWindow> GetNewMotionDetectionWindowAsync(
            VapixCamera vapixCamera,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            MotionDetectionWindow motionDetectionWindow,
            CancellationToken ct)
        {
            MotionDetectionWindow window = null;
            if (scheduledRecordConfiguration.RecordingType == RecordingType.VideoMotion)
            {
                window = await motionDetectionService.GetOrAddDefaultMotionDetectionWindowAsync(vapixCamera, ct);
                window = await UpdateMotionDetectionWindowIfChangedAsync(vapixCamera, window, motionDetectionWindow, ct);
            }
            return window;
        }

        /// <summary>
        /// Chooses between rebuilding and disabling. An enabled configuration, or any storage
        /// update, always rebuilds the rules. A disabled configuration with no storage change only
        /// disables the one rule named for its recording type.
        /// </summary>
        private async Task UpdateRecordConfigurationAsync(
            Device onDevice,
            VapixCamera camera,
            DeviceCapabilities deviceCapabilities,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            MotionDetectionWindow motionDetectionWindow,
            bool isStorageUpdated,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(scheduledRecordConfiguration);

            if (scheduledRecordConfiguration.IsEnabled || isStorageUpdated)
            {
                await UpdateRecordConfigurationAsync(
                    onDevice,
                    camera.Device,
                    deviceCapabilities,
                    camera.VideoSourceIndex,
                    scheduledRecordConfiguration,
                    camera.IsMultiplePortDevice,
                    camera.IsMultipleViewDevice,
                    ct,
                    motionDetectionWindow,
                    isStorageUpdated);
            }
            else
            {
                // GetActionRuleName throws for any type that is neither Continuous nor a motion or
                // custom type. Only this disable branch names rules, so the enabled branch accepts
                // such types.
                string actionRuleName = GetActionRuleName(camera, scheduledRecordConfiguration.RecordingType);

                var ruleDisabled = await actionRuleService.DisableActionRulesAsync(onDevice, new[] { actionRuleName }, ct);

                // For example, a disabled Continuous configuration whose continuous rule is
                // missing on the device reaches the rebuild with IsEnabled false and
                // isStorageUpdated at its default of false. The rebuild then creates the rule in
                // its disabled state. The rebuild is the public overload, which never calls back
                // into this method.
                if (ruleDisabled == false)
                {
                    // If the rule could not be disabled, because it was not present, then run the method again to make sure
                    // the action rule gets created.
                    // This seems risky in general, but the methods are different enough that this will not make an infinite loop
                    await UpdateRecordConfigurationAsync(
                        onDevice,
                        camera.Device,
                        deviceCapabilities,
                        camera.VideoSourceIndex,
                        scheduledRecordConfiguration,
                        camera.IsMultiplePortDevice,
                        camera.IsMultipleViewDevice,
                        ct,
                        motionDetectionWindow);
                }
                else
                {
                    // After a disable, low action rules are refreshed without a storage id.
                    await actionRuleService.UpdateLowActionRulesIfPresentAsync(onDevice, camera, ct);
                }
            }
        }

        /// <summary>
        /// Maps the recording type to the rule name built for this camera. Continuous is checked
        /// first, then the motion or custom group, and any other value raises
        /// InvalidEnumArgumentException carrying the numeric enum value.
        /// </summary>
        private string GetActionRuleName(VapixCamera camera, RecordingType recordingType)
        {
            if (recordingType == RecordingType.Continuous)
            {
                return actionRuleNameBuilder.GetContinuousActionRuleName(camera);
            }
            else if (recordingType.IsMotionOrCustomType())
            {
                return actionRuleNameBuilder.GetMotionActionRuleName(camera);
            }
            else
            {
                throw new InvalidEnumArgumentException(nameof(recordingType), (int)recordingType, typeof(RecordingType));
            }
        }

        /// <summary>
        /// Moves an older motion detection application to the one the new type needs. For Vmd4 with
        /// "VMD3" installed, VMD3 is stopped, its configuration and rules are converted, and it is
        /// uninstalled. For Vmd3 with "VideoMotionDetection" installed, VMD2 gets the same stop,
        /// convert and uninstall sequence. In both cases the uninstall runs only after the
        /// conversion call returns.
        /// </summary>
        private async Task ConvertConfigurationAndStopOldAcapAsync(
            VapixCamera vapixCamera,
            RecordingType recordingType,
            CancellationToken ct)
        {
            // The flag is reused for both checks. The installed list is fetched only when the type
            // matches, so other types make no device call here.
            bool isConversionNeeded = recordingType == RecordingType.Vmd4;
            if (isConversionNeeded)
            {
                isConversionNeeded = await IsAcapInstalledAsync(vapixCamera.Device, "VMD3", ct);
            }
            if (isConversionNeeded)
            {
                await vmdApplicationService.StopAsync(vapixCamera.Device, RecordingType.Vmd3, ct);
                await convertActionRulesService.ConvertVmd3ConfigurationAndActionRulesToVmd4Async(
                    vapixCamera.Device,
                    vapixCamera.IsMultiplePortDevice,
                    vapixCamera.IsMultipleViewDevice,
                    ct);

                await vmdApplicationService.UninstallAsync(vapixCamera.Device, RecordingType.Vmd3, ct);
            }
            else
            {
                // This branch also runs for Vmd4 when VMD3 is not installed. There the Vmd3 type
                // test fails, so nothing further happens.
                isConversionNeeded = recordingType == RecordingType.Vmd3;
                if (isConversionNeeded)
                {
                    isConversionNeeded = await IsAcapInstalledAsync(vapixCamera.Device, "VideoMotionDetection", ct);
                }
                if (isConversionNeeded)
                {
                    await vmdApplicationService.StopAsync(vapixCamera.Device, RecordingType.Vmd2, ct);
                    // VMD2 conversion needs the Camera from the camera service, which is looked up
                    // by serial number and video source index.
                    Camera camera = cameraService.TryGetCamera(vapixCamera.Device.SerialNumber, (uint)vapixCamera.VideoSourceIndex);
                    if (camera != null)
                    {
                        await convertActionRulesService.ConvertVmd2ConfigurationAndActionRulesToVmd3Async(
                            camera,
                            vapixCamera.IsMultiplePortDevice,
                            vapixCamera.IsMultipleViewDevice,
                            ct);
                    }
                    else
                    {
                        // Without a camera the conversion is skipped, but VMD2 is still
                        // uninstalled below, so its configuration is not carried over.
                        Log.Warn("Could not retrieve camera from camera service. VMD2 configuration can not be converted to VMD3");
                    }
                    await vmdApplicationService.UninstallAsync(vapixCamera.Device, RecordingType.Vmd2, ct);
                }
            }
        }

        /// <summary>
        /// Checks if an acap is installed on a device.
        /// </summary>
        /// <param name="device">the device.</param>
        /// <param name="acapName">the name of the acap.</param>
        /// <returns>true if the acap is installed.</returns>
        private async Task<bool> IsAcapInstalledAsync(Device device, string acapName, CancellationToken ct)
        {
            var installedApplications = await applicationClientWrapper.ListInstalledApplicationsAsync(device, ct);
            // Matches by application Name using string ==, which is an ordinal, case-sensitive
            // comparison, so "vmd3" would not match "VMD3".
            return installedApplications.Contains(acap => acap.Name == acapName);
        }

        private async Task<MotionDetectionWindow> UpdateMotionDetectionWindowIfChangedAsync(
            VapixCamera camera,
            MotionDetectionWindow oldMotionDetectionWindow,
            MotionDetectionWindow newMotionDetectionWindow,
            CancellationToken ct)
        {
            // A null new window, or one equal to the current window by ==, leaves the device
            // unchanged and keeps the current window.
            if (newMotionDetectionWindow == null || oldMotionDetectionWindow == newMotionDetectionWindow)
            {
                return oldMotionDetectionWindow;
            }

            // Only a new, different window is written to the camera device. That window is then
            // returned so its id goes into the rules.
            await motionDetectionService.SetMotionDetectionWindowAsync(camera.Device, newMotionDetectionWindow, ct);

            return newMotionDetectionWindow;
        }

        /// <summary>
        /// Asks the builder for one rule per schedule id, all sharing the same recording type,
        /// storage, profile, window, conditions, group and buffers. For example, ids ["a", "b"]
        /// give two rules. A null or empty id collection gives no rules, and the fallback below
        /// then builds a single rule instead.
        /// </summary>
        private IReadOnlyCollection<ActionRule> CreateActionRules(
            string serialNumber,
            int videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            IEnumerable<Topic> availableConditions,
            IReadOnlyCollection<string> supportedActionTemplates,
            RecordingType recordingType,
            IReadOnlyCollection<string> scheduleIds,
            string storageId,
            string streamProfileName,
            bool isEnabled,
            string motionDetectionWindowId = null,
            IEnumerable<EventDescription> currentConditionDescriptions = null,
            RecordingGroupId? recordingGroupId = default,
            int? preBuffer = default,
            int? postBuffer = default)
        {
            // The null-conditional means null schedule ids produce a null result instead of an
            // exception. The null is replaced with an empty list on the next step.
            var actionRules = scheduleIds?.Select(scheduleId => actionRuleBuilder.CreateActionRule(
                serialNumber,
                videoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice,
                availableConditions,
                supportedActionTemplates,
                recordingType,
                storageId,
                streamProfileName,
                isEnabled,
                scheduleId,
                motionDetectionWindowId,
                currentConditionDescriptions,
                recordingGroupId,
                preBuffer,
                postBuffer)).ToReadOnlyList();

            actionRules = actionRules ?? new List<ActionRule>();

            // Typing the result as IReadOnlyCollection lets the fallback list replace it below.
            var actionRulesToCreate = (IReadOnlyCollection<ActionRule>)actionRules;

            // The fallback rule is built with a null schedule id and otherwise the same arguments,
            // so at least one rule always reaches UpdateActionRulesAsync and carries the storage
            // id.
            if (!actionRulesToCreate.Any())
            {
                // Checks if action rules have been built.
                // If schedule id's are logically invalid, e.g: [0] not valid, [1, 2] not valid, [0, 1] valid,
                // There will be no action rules to create (as there is no valid schedule associated).
                // Even if schedule id's are not valid, create one rule with no schedule id so the storage can be set
                actionRulesToCreate = new List<ActionRule>
                {
                    actionRuleBuilder.CreateActionRule(
                        serialNumber,
                        videoSourceIndex,
                        isMultiplePortDevice,
                        isMultipleViewDevice,
                        availableConditions,
                        supportedActionTemplates,
                        recordingType,
                        storageId,
                        streamProfileName,
                        isEnabled,
                        null,
                        motionDetectionWindowId,
                        currentConditionDescriptions,
                        recordingGroupId,
                        preBuffer,
                        postBuffer)
                };
            }

            return actionRulesToCreate;
        }

        /// <summary>
        /// Copies the recording settings from the camera configuration. The motion detection window
        /// is not part of this object; it is carried separately in ScheduledRecordParameters.
        /// </summary>
        private static ScheduledRecordConfiguration BuildScheduledRecordConfiguration(CameraRecordConfiguration cameraRecordConfiguration)
        {
            return new ScheduledRecordConfiguration(
                recordingType: cameraRecordConfiguration.RecordingType,
                storageId: cameraRecordConfiguration.StorageId,
                isEnabled: cameraRecordConfiguration.IsEnabled,
                streamProfileName: cameraRecordConfiguration.StreamProfile.Name,
                activeScheduleIds: cameraRecordConfiguration.ActiveScheduleIds,
                preBuffer: cameraRecordConfiguration.PreBuffer,
                postBuffer: cameraRecordConfiguration.PostBuffer,
                conditionDescriptions: cameraRecordConfiguration.ConditionDescriptions,
                recordingGroupId: cameraRecordConfiguration.RecordingGroupId);
        }

        /// <summary>
        /// The VapixCamera comes from the stream profile parameters, not from the camera
        /// configuration. IsStorageUpdated is fixed to false, so a disabled configuration on this
        /// path takes the disable branch of the private update.
        /// </summary>
        private static ScheduledRecordParameters BuildScheduleRecordParameters(
            CameraRecordConfiguration cameraRecordConfiguration,
            UpdateStreamProfileParameters streamProfileParameters,
            ScheduledRecordConfiguration scheduledRecordConfiguration)
        {
            var scheduleRecordParameters = new ScheduledRecordParameters()
            {
                HasLowSwitchChanged = streamProfileParameters.IsSwitchingLowActionRuleOnOrOff,
                IsMultistreamingEnabled = streamProfileParameters.IsMultistreamingEnabled,
                IsStorageUpdated = false,
                MotionDetectionWindow = cameraRecordConfiguration.MotionDetectionWindow,
                ScheduledRecordConfiguration = scheduledRecordConfiguration,
                VapixDevice = streamProfileParameters.VapixCamera,
            };
            return scheduleRecordParameters;
        }
    }
}
