/*
 * Reads, rewrites and removes recording action rules on a device through the action rule client
 * wrapper, and keeps a per-camera "low" rule in step with the camera's continuous or motion rule.
 * Each operation lists the rules on the device again instead of caching them, and every change of
 * a rule is made by removing it and then adding a rebuilt copy. For the low rule, the low rules
 * for the camera's serial and video source index are split off first. The enabled continuous or
 * motion rules are then tested, and the result decides whether those rules are cloned onto the low
 * stream profile as enabled low rules, or whether a disabled low rule is created, disabled or
 * re-pointed at new storage.
 */
using Axis.Core.Contracts;
using Axis.Core.Ioc;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.ActionRules;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ActionRules.Private
{
    [RegisterAsInstancePerDependency]
    internal class ActionRuleService : IActionRuleService
    {
        /// <summary>
        /// Injected collaborators; none is reassigned, so the service keeps no state between calls.
        /// </summary>
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IStreamProfileService streamProfileService;
        private readonly ILowActionNameSetting lowActionNameSetting;
        private readonly IRecordActionRuleParser recordActionRuleParser;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IRecordActionRuleBuilder recordActionRuleBuilder;
        private readonly IActionRuleHelper actionRuleHelper;

        public ActionRuleService(
            IActionRuleClientWrapper actionRuleClientWrapper,
            IDefaultStreamProfileService defaultStreamProfileService,
            IStreamProfileService streamProfileService,
            ILowActionNameSetting lowActionNameSetting,
            IRecordActionRuleParser recordActionRuleParser,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IActionRuleFilterer actionRuleFilterer,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IRecordActionRuleBuilder recordActionRuleBuilder,
            IActionRuleHelper actionRuleHelper)
        {
            this.actionRuleClientWrapper = actionRuleClientWrapper;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.streamProfileService = streamProfileService;
            this.lowActionNameSetting = lowActionNameSetting;
            this.recordActionRuleParser = recordActionRuleParser;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.actionRuleFilterer = actionRuleFilterer;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.recordActionRuleBuilder = recordActionRuleBuilder;
            this.actionRuleHelper = actionRuleHelper;
        }

        /// <summary>
        /// Lists every rule on onDevice and keeps the recording rules the filterer ties to
        /// forSerialNumber, so a device can be asked for rules that belong to another serial.
        /// </summary>
        public async Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(
           Device onDevice,
           string forSerialNumber,
           CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNullOrWhiteSpace(forSerialNumber);

            var ruleList = await actionRuleClientWrapper.ListActionRulesAsync(onDevice, ct).ConfigureAwait(false);
            return actionRuleFilterer.FilterOnRecordingActionRules(forSerialNumber, ruleList);
        }

        /// <summary>
        /// Replaces rules by exact name. Each device rule whose name matches a given rule is
        /// removed, then every given rule is added. For example, with input names A and B and
        /// device rules A and C, A is removed and A and B are added, while C is left alone. An
        /// empty input returns before any device call.
        /// </summary>
        public async Task UpdateActionRulesAsync(
           Device onDevice,
           IEnumerable<ActionRule> actionRules,
           CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(actionRules);
            Parameter.Requires(actionRules.All(ar => ar != null));

            if (!actionRules.Any())
            {
                return;
            }

            Log.Info($"Updates action rules on device {onDevice}");
            // Lazy; enumerated again for each device rule inside GetActionRulesByExactNameAsync.
            var actionRuleNames = actionRules.Select(rule => rule.Name);

            var rulesOnDevice = await GetActionRulesByExactNameAsync(onDevice, actionRuleNames, ct);
            await RemoveActionRulesAsync(onDevice, rulesOnDevice, ct);
            await AddActionRulesAsync(onDevice, actionRules, ct);
        }

        /// <summary>
        /// Disables the device rules whose names exactly match; returns false when no device rule
        /// matches any name.
        /// </summary>
        public async Task<bool> DisableActionRulesAsync(
           Device onDevice,
           IEnumerable<string> actionRuleNames,
           CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(actionRuleNames);

            var ruleList = await GetActionRulesByExactNameAsync(onDevice, actionRuleNames, ct);
            return await SetActionRulesEnabledStateAsync(onDevice, ruleList, false, ct);
        }

        /// <summary>
        /// Returns false without touching the device when actionRules is empty, otherwise true
        /// after each rule is rewritten as enabled.
        /// </summary>
        public async Task<bool> EnableActionRulesAsync(
            Device onDevice, 
            IEnumerable<ActionRule> actionRules, 
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(actionRules);

            return await SetActionRulesEnabledStateAsync(onDevice, actionRules, true, ct);
        }

        public async Task<bool> DisableActionRulesAsync(
          Device onDevice,
          IEnumerable<ActionRule> actionRules,
          CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(actionRules);

            return await SetActionRulesEnabledStateAsync(onDevice, actionRules, false, ct);
        }

        /// <summary>
        /// Presence is decided only by an exact match on the name the builder gives this camera's
        /// low rule.
        /// </summary>
        public async Task<bool> IsLowActionRulePresentAsync(Device onDevice, VapixCamera vapixCamera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixCamera);
            return (await RetrieveLowActionRulesAsync(onDevice, vapixCamera, ct)).Any();
        }

        /// <summary>
        /// With multistreaming on, the low rule is rebuilt from the given rules. Otherwise the low
        /// rules among them for this serial and video source index are removed. The given list is
        /// used as is and not read again from the device.
        /// </summary>
        public async Task CreateOrUpdateLowActionRuleAsync(
           Device onDevice,
           VapixCamera camera,
           bool isMultiStreamingEnabled,
           IEnumerable<ActionRule> actionRules,
           CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            if (isMultiStreamingEnabled)
            {
                await UpdateLowActionRulesAsync(onDevice, camera, actionRules, ct);
            }
            else
            {
                // The serial comes from onDevice here, whereas UpdateLowActionRulesAsync filters
                // with camera.Device.SerialNumber.
                var serial = onDevice.SerialNumber;
                var lowRules = actionRuleFilterer.FilterOnLowActionRules(serial, (uint)camera.VideoSourceIndex, actionRules);
                await RemoveActionRulesAsync(onDevice, lowRules, ct);
            }
        }

        /// <summary>
        /// Converts the camera to its VAPIX form and delegates to the overload below.
        /// </summary>
        public async Task UpdateLowActionRulesIfPresentAsync(Device onDevice, Camera camera, CancellationToken ct, string newStorageId = null)
        {
            Parameter.RequiresNotNull(camera);
            var cam = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            await UpdateLowActionRulesIfPresentAsync(onDevice, cam, ct, newStorageId);
        }

        public async Task UpdateLowActionRulesIfPresentAsync(Device onDevice, VapixCamera vapixCamera, CancellationToken ct, string newStorageId = null)
        {
            Parameter.RequiresNotNull(vapixCamera);
            // Only cameras the helper reports as multi-port or first camera are handled; others
            // return with no device call.
            if (!actionRuleHelper.IsMultiPortOrFirstCamera(vapixCamera))
            {
                return;
            }
            // The device list is read twice, once to detect the low rule and once to get this
            // camera's recording rules.
            if (await IsLowActionRulePresentAsync(onDevice, vapixCamera, ct))
            {
                var recordingActionRules = await ListAllRecordingActionRulesOnDeviceAsync(onDevice, vapixCamera, ct);
                await UpdateLowActionRulesAsync(onDevice, vapixCamera, recordingActionRules, ct, newStorageId);
            }
        }

        public async Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Getting action template IDs.");

            var data = await actionRuleClientWrapper.GetActionTemplateIdsAsync(device, ct);
            return data.ToList();
        }

        /// <summary>
        /// Lists every rule on onDevice and removes those the filterer marks as ACC rules for
        /// forSerialNumber, one at a time.
        /// </summary>
        public async Task RemoveAllAccActionRulesOnDeviceAsync(
            Device onDevice,
            string forSerialNumber,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);

            Log.Info($"Removing all ACC action rules on {onDevice} for {forSerialNumber}.");

            var allActionRules = await actionRuleClientWrapper.ListActionRulesAsync(onDevice, ct);
            var accRules = actionRuleFilterer.FilterOnAccActionRules(forSerialNumber, allActionRules);

            await RemoveActionRulesAsync(onDevice, accRules, ct);
        }

        /// <summary>
        /// The low rules are split off from actionRules, and only the enabled continuous or motion
        /// rules remain as candidates. When IsLowRuleNeededAsync agrees, those candidates are
        /// cloned as low rules. Otherwise a disabled low rule is created, or the existing one is
        /// disabled or moved to newStorageId.
        /// </summary>
        private async Task UpdateLowActionRulesAsync(
           Device onDevice,
           VapixCamera camera,
           IEnumerable<ActionRule> actionRules,
           CancellationToken ct,
           string newStorageId = null)
        {
            var lowRules = actionRuleFilterer.FilterOnLowActionRules(camera.Device.SerialNumber, (uint)camera.VideoSourceIndex, actionRules);
            //remove other rules => possible rules only Continuous, Motion rules
            var enabledRules = actionRules.Except(lowRules)
                .Where(rule => IsMotionOrContinuousEnabled(camera, rule)).ToList();

            if (await IsLowRuleNeededAsync(camera, enabledRules, ct))
            {
                await EnableLowActionRulesAsync(onDevice, camera, enabledRules, lowRules, ct);
            }
            else
            {
                await CreateDisabledLowActionRulesAsync(onDevice, camera, actionRules, newStorageId, ct);
            }
        }

        /// <summary>
        /// Unlike the public overload, filters by both serial and video source index.
        /// </summary>
        private async Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(
            Device onDevice,
            VapixCamera camera,
            CancellationToken ct)
        {
            var ruleList = await actionRuleClientWrapper.ListActionRulesAsync(onDevice, ct);
            return actionRuleFilterer.FilterOnRecordingActionRules(
                camera.Device.SerialNumber,
                (uint)camera.VideoSourceIndex,
                ruleList);
        }

        /// <summary>
        /// Returns zero or more device rules whose name equals this camera's low rule name.
        /// </summary>
        private async Task<IReadOnlyList<ActionRule>> RetrieveLowActionRulesAsync(
            Device onDevice,
            VapixCamera camera,
            CancellationToken ct)
        {
            var lowActionRuleName = recordActionRuleNameBuilder.GetLowActionRuleName(camera);

            return await GetActionRulesByExactNameAsync(onDevice, new List<string>() { lowActionRuleName }, ct);
        }

        /// <summary>
        /// True only for an enabled rule named exactly as this camera's continuous or motion rule.
        /// </summary>
        private bool IsMotionOrContinuousEnabled(VapixCamera camera, ActionRule rule)
        {
            return rule.IsEnabled &&
                   (rule.Name == recordActionRuleNameBuilder.GetContinuousActionRuleName(camera) ||
                   rule.Name == recordActionRuleNameBuilder.GetMotionActionRuleName(camera));
        }

        /// <summary>
        /// Needs all of the following. There is at least one candidate, and no candidate's name
        /// differs from the first one's. No candidate's parsed stream profile name contains the
        /// default low profile prefix. The high profile resolution reports it is high enough for
        /// multistream. For example, one enabled continuous rule on a non-low profile passes the
        /// first checks, while enabled continuous and motion rules together fail.
        /// </summary>
        private async Task<bool> IsLowRuleNeededAsync(VapixCamera camera, IEnumerable<ActionRule> enabledRules, CancellationToken ct)
        {
            var isBothRulesEnabled = enabledRules.Contains(rule => rule.Name != enabledRules.First().Name);
            // Every candidate's profile name is parsed concurrently with Task.WhenAll before any
            // condition is checked.
            var containsStreamLowProfile = (await Task.WhenAll(enabledRules.Select(rule => recordActionRuleParser.ParseActionRuleStreamProfileNameAsync(rule, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice))))
               .Any(name => name.Contains(defaultStreamProfileService.DefaultLowProfileNamePrefix));
            // The && chain short-circuits, so the high profile lookup runs only when the earlier
            // conditions all hold.
            return enabledRules.Any() && !isBothRulesEnabled && !containsStreamLowProfile
                && (await GetPixelCountForHighResolutionAsync(camera, ct)).IsHighEnoughForMultistream;
        }

        /// <summary>
        /// Each candidate becomes a copy on the default low stream profile under the low rule name
        /// and keeps its enabled state, which is true for every candidate. The old low rules are
        /// removed before the copies are added.
        /// </summary>
        private async Task EnableLowActionRulesAsync(
            Device onDevice,
            VapixCamera camera,
            IEnumerable<ActionRule> enabledRules,
            IEnumerable<ActionRule> lowRules,
            CancellationToken ct)
        {
            var lowActionRuleName = recordActionRuleNameBuilder.GetLowActionRuleName(camera);
            var lowStreamProfileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

            // clonedRules is lazy, so the builder runs when AddActionRulesAsync enumerates it,
            // after the removals.
            var clonedRules = enabledRules.Where(lowRule => lowRule != null).Select(
                rule => recordActionRuleBuilder.UpdateActionRuleWithStreamProfile(
                    camera,
                    rule,
                    lowStreamProfileName,
                    lowActionRuleName,
                    lowActionNameSetting.Value,
                    rule.IsEnabled));

            await RemoveActionRulesAsync(onDevice, lowRules, ct);
            await AddActionRulesAsync(onDevice, clonedRules, ct);
        }

        /// <summary>
        /// If actionRules already holds a rule named as the low rule, that rule is handled by
        /// ReplaceExistingLowActionRuleAsync. Otherwise one recording rule is cloned onto the low
        /// profile, disabled, and added to camera.Device.
        /// </summary>
        private async Task CreateDisabledLowActionRulesAsync(
            Device onDevice,
            VapixCamera camera,
            IEnumerable<ActionRule> actionRules,
            string newStorageId,
            CancellationToken ct)
        {
            var lowActionRuleName = recordActionRuleNameBuilder.GetLowActionRuleName(camera);

            var existingLowRules = actionRules.Where(rule => rule.Name.Equals(lowActionRuleName));

            if (existingLowRules.Any())
            {
                await ReplaceExistingLowActionRuleAsync(onDevice, camera, newStorageId, existingLowRules, ct);
                return;
            }

            // May be null when no recording rule matches; a null clone below is only logged.
            var recordingActionRule = GetRecordingActionRule(onDevice, camera.Device, actionRules);
            var lowStreamProfileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

            var clonedRule = recordActionRuleBuilder.UpdateActionRuleWithStreamProfile(
                camera,
                recordingActionRule,
                lowStreamProfileName,
                lowActionRuleName,
                lowActionNameSetting.Value,
                false);

            // A null clone is logged and nothing is added.
            if (clonedRule == null)
            {
                Log.Warn($"Cannot clone action rule");
                return;
            }

            await AddActionRulesAsync(camera.Device, new[] { clonedRule }, ct);
        }

        /// <summary>
        /// With no newStorageId, only the low rules that are enabled get disabled, and the bool
        /// result is ignored. Otherwise the helper rewrites the rules with the new storage, and
        /// null results are dropped. Only existing rules whose names appear among the rewritten
        /// ones are removed, before those are added. So an existing rule L that is rewritten is
        /// removed and re-added, and one that yields null is left unchanged.
        /// </summary>
        private async Task ReplaceExistingLowActionRuleAsync(
            Device onDevice,
            VapixCamera camera,
            string newStorageId,
            IEnumerable<ActionRule> existingLowRules,
            CancellationToken ct)
        {
            if(newStorageId == null)
            {
                await SetActionRulesEnabledStateAsync(onDevice, existingLowRules.Where(rule => rule.IsEnabled), false, ct);
                return;
            }

            var newLowActionRules = RecordActionRuleBuilder.TryUpdateActionRulesWithStorage(existingLowRules, newStorageId).Where(rule => rule != null);

            var newLowActionRuleNames = newLowActionRules.Select(newRule => newRule.Name);
            var rulesToRemove = existingLowRules.Where(lowRule => newLowActionRuleNames.Contains(lowRule.Name));
            await RemoveActionRulesAsync(camera.Device, rulesToRemove, ct);
            await AddActionRulesAsync(camera.Device, newLowActionRules, ct);
        }

        /// <summary>
        /// Builds a copy of each rule with every field kept except the enabled flag, removes the
        /// originals, then adds the copies. It does not skip rules already in the wanted state. It
        /// returns false for an empty input, with no device call, and true otherwise.
        /// </summary>
        private async Task<bool> SetActionRulesEnabledStateAsync(
          Device device,
          IEnumerable<ActionRule> actionRules,
          bool enabled,
          CancellationToken ct)
        {
            if (!actionRules.Any())
            {
                return false;
            }

            var rulesToWrite = actionRules.Select(actionRule =>
                new ActionRule(
                    actionRule.Name,
                    enabled,
                    actionRule.Action,
                    actionRule.FailoverAction,
                    actionRule.ActivationTimeout,
                    actionRule.StartEventDescription,
                    actionRule.ConditionDescriptions,
                    actionRule.ScheduleIds
                ));

            await RemoveActionRulesAsync(device, actionRules, ct);
            // ToList builds each copy once, so the logged count and the added rules are the same
            // objects.
            await AddActionRulesAsync(device, rulesToWrite.ToList(), ct);
            return true;
        }

        /// <summary>
        /// Calls run one after another. An exception stops the loop, leaving rules that were
        /// already removed gone.
        /// </summary>
        private async Task RemoveActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Log.Debug($"Removing {actionRules.Count()} action rules on {device}");

            foreach (var actionRule in actionRules)
            {
                Log.Info($"Removing action rule {actionRule.Name} on {device}");
                await actionRuleClientWrapper.RemoveActionRuleAsync(device, actionRule, ct);
            }
        }

        /// <summary>
        /// Sequential like removal. The input is enumerated twice, once for Count and once by
        /// foreach, so a lazy input is evaluated twice.
        /// </summary>
        private async Task AddActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Log.Debug($"Adding {actionRules.Count()} action rules on {device}.");

            foreach (var actionRule in actionRules)
            {
                Log.Info($"Adding action rule {actionRule.Name} enabled={actionRule.IsEnabled} on {device}.");
                await actionRuleClientWrapper.AddActionRuleAsync(device, actionRule, ct);
            }
        }

        /// <summary>
        /// When the camera's device differs from onDevice, the first recording rule whose name
        /// contains the camera device's serial is picked. Otherwise the first recording rule is
        /// picked. The result is null if none match.
        /// </summary>
        private ActionRule GetRecordingActionRule(Device onDevice, Device device, IEnumerable<ActionRule> actionRules)
        {
            if (onDevice.SerialNumber != device.SerialNumber)
            {
                return actionRuleFilterer.FilterOnRecordingActionRules(device.SerialNumber, actionRules).FirstOrDefault(c => c.Name.Contains(device.SerialNumber));
            }

            return actionRuleFilterer.FilterOnRecordingActionRules(device.SerialNumber, actionRules).FirstOrDefault();
        }

        /// <summary>
        /// Matching uses string.Equals, which is ordinal and case-sensitive. The device's order is
        /// kept, and an empty name list yields an empty result.
        /// </summary>
        private async Task<IReadOnlyList<ActionRule>> GetActionRulesByExactNameAsync(
           Device onDevice,
           IEnumerable<string> actionRuleNames,
           CancellationToken ct)
        {
            var ruleList = await actionRuleClientWrapper.ListActionRulesAsync(onDevice, ct);
            return ruleList
                .Where(rule => actionRuleNames.Any(actionRuleName => rule.Name.Equals(actionRuleName)))
                .ToList();
        }

        /// <summary>
        /// Looks up the default high profile on the camera's device and returns its video
        /// resolution, or Resolution.UnknownResolution when the profile is not found.
        /// </summary>
        private async Task<Resolution> GetPixelCountForHighResolutionAsync(VapixCamera camera, CancellationToken ct)
        {
            var highProfileName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
            var highStreamProfile = await streamProfileService.TryGetStreamProfileAsync(camera.Device, highProfileName, ct);
            return highStreamProfile == null ? Resolution.UnknownResolution : highStreamProfile.VideoResolution;
        }


    }
}
