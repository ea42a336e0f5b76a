/*
 * Migrates a camera's motion-triggered recording action rules, and its motion detection
 * configuration, from older VMD generations to VMD3 or VMD4. The rules are listed on, and written
 * back to, the device that recordedVideoProviderService returns for the camera's serial number,
 * while the motion configuration is read from and written to the camera's own device. Motion and
 * low rules are picked out by the filterer. Their old motion conditions are then swapped for one
 * VMD3 or VMD4 condition. On multi-port devices without multiple views, the camera source index of
 * that condition is taken from the last character of the rule name. In every path the
 * configuration is written before the rules.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Vmd4;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using CameraCompanion.Recordings.RecordedVideoProvider;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ConvertActionRulesService : IConvertActionRulesService
    {
        /// <summary>
        /// Rule names are matched against this case-insensitively to count the VMD3 rules, one per
        /// video source.
        /// </summary>
        private const string MotionActionRuleName = "Motion";
        /// <summary>
        /// Number of VMD3 configurations to read when the device is not multi-port without multiple
        /// views.
        /// </summary>
        private const int DefaultNumberOfVmd3ActionRulesToConvert = 1;
        private readonly IActionRuleService actionRuleService;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly IVmd2ConfigurationService vmd2ConfigurationService;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;
        private readonly IVmd4ConfigurationService vmd4ConfigurationService;

        /// <summary>
        /// Maps a serial number to the device that holds the recording action rules for that
        /// camera.
        /// </summary>
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public ConvertActionRulesService(
            IActionRuleService actionRuleService,
            IActionRuleFilterer actionRuleFilterer,
            IVmd2ConfigurationService vmd2ConfigurationService,
            IVmd3ConfigurationService vmd3ConfigurationService,
            IVmd4ConfigurationService vmd4ConfigurationService,
            IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.actionRuleService = actionRuleService;
            this.actionRuleFilterer = actionRuleFilterer;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.vmd4ConfigurationService = vmd4ConfigurationService;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        /// <inheritdoc />
        public Task ConvertVmd1ActionRulesToVmd3Async(Camera camera, bool isMultiplePort, bool isMultipleView, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));

            // VMD1 has no configuration to migrate, so only the rules are rewritten.
            return UpdateActionRulesToVmd3Async(camera.Device, isMultiplePort && !isMultipleView, ct);
        }

        /// <inheritdoc />
        public async Task ConvertVmd2ConfigurationAndActionRulesToVmd3Async(Camera camera, bool isMultiplePort, bool isMultipleView, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));

            var vmd2Configuration = await vmd2ConfigurationService.GetConfigurationAsync(camera.Device, ct);

            // The camera's own video source index is used only when the device is both multi-port
            // and multi-view; otherwise the configuration goes to source 0.
            var videoSourceIndex = isMultiplePort && isMultipleView ? (int)camera.VideoSourceIndex : 0;

            var vmd3Configuration = ConvertVmd2ToVmd3Configuration(vmd2Configuration);

            await vmd3ConfigurationService.UpdateConfigurationAsync(camera.Device, videoSourceIndex, vmd3Configuration, ct);

            await UpdateActionRulesToVmd3Async(camera.Device, isMultiplePort && !isMultipleView, ct);
        }

        /// <inheritdoc />
        public async Task ConvertVmd3ConfigurationAndActionRulesToVmd4Async(Device device, bool isMultiplePort, bool isMultipleView, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            var vmd3MotionActionRules = await GetMotionAndLowActionRulesAsync(device, ct);

            // Multi-port without multiple views gives one VMD3 configuration per motion rule. For
            // example, rules "Motion 1", "Motion 2" and one low rule give 2. Any other combination
            // reads 1.
            int numberOfVmd3ActionRulesToConvert = isMultiplePort && !isMultipleView ?
                vmd3MotionActionRules.Count(c => c.Name.Contains(MotionActionRuleName, StringComparison.OrdinalIgnoreCase)) : DefaultNumberOfVmd3ActionRulesToConvert;

            var vmd3Configurations = await vmd3ConfigurationService.GetConfigurationForVideoSourcesAsync(device, numberOfVmd3ActionRulesToConvert, ct);

            // Deferred LINQ query: the rules are converted only when UpdateActionRulesAsync
            // enumerates them, after the configurations have been written.
            var vmd4MotionActionRules = vmd3MotionActionRules.Select(actionRule =>
                ConvertActionRuleToUseVmd4Conditions(actionRule, isMultiplePort && !isMultipleView));

            var vmd4Configurations = new List<Vmd4Configuration>();

            var vmd3ConfigurationCount = vmd3Configurations.Count;
            for (var i = 0; i < vmd3ConfigurationCount; i++)
            {
                // The list position becomes the VMD4 video source index, so configuration i is
                // assigned to source i.
                vmd4Configurations.Add(ConvertVmd3ToVmd4Configuration(vmd3Configurations[i], videoSourceIndex: i));
            }

            await vmd4ConfigurationService.SetConfigurationsAsync(device, vmd4Configurations, ct);

            // The rules were read from the device that records the camera, so they are written back there.
            await actionRuleService.UpdateActionRulesAsync(recordedVideoProviderService.GetDevice(device.SerialNumber), vmd4MotionActionRules, ct);
        }

        private async Task UpdateActionRulesToVmd3Async(Device device, bool isMultiplePortButNotMultipleView, CancellationToken ct)
        {
            // Deferred as well; the conversion runs when UpdateActionRulesAsync enumerates the
            // sequence.
            var motionActionRulesToUpdate = (await GetMotionAndLowActionRulesAsync(device, ct)).Select(actionRule =>
                ConvertActionRuleToUseVmd3Conditions(actionRule, isMultiplePortButNotMultipleView));

            await actionRuleService.UpdateActionRulesAsync(recordedVideoProviderService.GetDevice(device.SerialNumber), motionActionRulesToUpdate, ct);
        }

        private async Task<IEnumerable<ActionRule>> GetMotionAndLowActionRulesAsync(Device device, CancellationToken ct)
        {
            var actualDevice = recordedVideoProviderService.GetDevice(device.SerialNumber);
            var allRecordingActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(actualDevice, device.SerialNumber, ct);

            // Union drops any rule returned by both filters, using ActionRule's equality, so it is
            // not converted and written twice.
            return actionRuleFilterer.FilterOnMotionActionRules(device.SerialNumber, allRecordingActionRules)
                .Union(actionRuleFilterer.FilterOnLowActionRules(device.SerialNumber, allRecordingActionRules));
        }

        /// <summary>
        /// Works on a copy of the condition list. Only the first VMD1 condition and the first VMD2
        /// condition are removed. Every other condition and rule field is carried over unchanged,
        /// and the VMD3 condition is appended at the end.
        /// </summary>
        private static ActionRule ConvertActionRuleToUseVmd3Conditions(ActionRule motionActionRule, bool isMultiplePortButNotMultipleView)
        {
            var conditionDescriptions = motionActionRule.ConditionDescriptions.ToList();

            var existingVideoMotion = conditionDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotion);
            if (existingVideoMotion != null)
            {
                conditionDescriptions.Remove(existingVideoMotion); //VMD1
            }

            var existingVideoMotionDetection2 = conditionDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotionDetection2);
            if (existingVideoMotionDetection2 != null)
            {
                conditionDescriptions.Remove(existingVideoMotionDetection2); //VMD2
            }

            var cameraSourceIndex = 0;
            if (isMultiplePortButNotMultipleView)
            {
                // The last character of the name is read as a 1-based source number. For example,
                // "Motion 2" gives index 1. A name that does not end in a digit keeps index 0.
                if (int.TryParse(motionActionRule.Name.Last().ToString(CultureInfo.InvariantCulture), out var resultIndex))
                {
                    cameraSourceIndex = resultIndex - 1;
                }
            }

            conditionDescriptions.Add(RuleConditionApi.VideoMotionDetection3Event(cameraSourceIndex));

            return new ActionRule(motionActionRule.Name, motionActionRule.IsEnabled, motionActionRule.Action, motionActionRule.FailoverAction, motionActionRule.ActivationTimeout,
                motionActionRule.StartEventDescription, conditionDescriptions, motionActionRule.ScheduleIds);
        }

        /// <summary>
        /// Same as the VMD3 conversion, except that the first VMD3 condition is also removed.
        /// </summary>
        private static ActionRule ConvertActionRuleToUseVmd4Conditions(ActionRule motionActionRule, bool isMultiplePortButNotMultipleView)
        {
            var conditionDescriptions = motionActionRule.ConditionDescriptions.ToList();

            var existingVideoMotion = conditionDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotion);
            if (existingVideoMotion != null)
            {
                conditionDescriptions.Remove(existingVideoMotion); //VMD1
            }

            var existingVideoMotionDetection2 = conditionDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotionDetection2);
            if (existingVideoMotionDetection2 != null)
            {
                conditionDescriptions.Remove(existingVideoMotionDetection2); //VMD2
            }

            var existingVideoMotionDetection3 = conditionDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotionDetection3);
            if (existingVideoMotionDetection3 != null)
            {
                conditionDescriptions.Remove(existingVideoMotionDetection3); //VMD3
            }

            var cameraSourceIndex = 0;
            if (isMultiplePortButNotMultipleView)
            {
                if (int.TryParse(motionActionRule.Name.Last().ToString(CultureInfo.InvariantCulture), out var resultIndex))
                {
                    cameraSourceIndex = resultIndex - 1;
                }
            }

            conditionDescriptions.Insert(0, RuleConditionApi.VideoMotionDetection4Event(cameraSourceIndex)); //VMD4 enrichment expects this to be the first condition in the rule

            return new ActionRule(motionActionRule.Name, motionActionRule.IsEnabled, motionActionRule.Action, motionActionRule.FailoverAction, motionActionRule.ActivationTimeout,
                motionActionRule.StartEventDescription, conditionDescriptions, motionActionRule.ScheduleIds);
        }

        /// <summary>
        /// An exclude area is passed only when it has points; it becomes the single exclusion
        /// polygon next to the include area.
        /// </summary>
        private static Vmd3Configuration ConvertVmd2ToVmd3Configuration(Vmd2Configuration vmd2Configuration)
        {
            if (vmd2Configuration.ExcludeArea.Any())
            {
                return Vmd3ConfigurationHelper.BuildVmd3Configuration(vmd2Configuration.IncludeArea, new List<IEnumerable<System.Drawing.PointF>> { vmd2Configuration.ExcludeArea });
            }

            return Vmd3ConfigurationHelper.BuildVmd3Configuration(vmd2Configuration.IncludeArea);
        }

        private static Vmd4Configuration ConvertVmd3ToVmd4Configuration(Vmd3Configuration vmd3Configuration, int videoSourceIndex)
        {
            return Vmd4ConfigurationHelper.BuildVmd4Configuration(vmd3Configuration, videoSourceIndex);
        }
    }
}
