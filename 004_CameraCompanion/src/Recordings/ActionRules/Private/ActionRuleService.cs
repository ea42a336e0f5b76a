/*
 * Manages recording action rules on cameras through the action rule client, and makes every change
 * as a removal followed by an add of a rebuilt rule. Public methods convert a Device to a
 * VapixDevice with the camera converter, list the device's rules, then filter them by exact name
 * or through the filterer before acting. A separate "low" rule, named by the name builder, is kept
 * beside the motion or continuous recording rule. It is cloned from that rule with the default low
 * stream profile when exactly one kind of such rule is enabled and the high profile's resolution
 * allows multistreaming. Otherwise it is kept disabled or rebuilt for new storage. No state is
 * held between calls besides the injected services.
 */
using System;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Common.Settings;

#pragma warning disable 1591

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ActionRuleService : IActionRuleService
    {
        private readonly IActionRuleClient actionRuleClient;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IStreamProfileService streamProfileService;
        /// <summary>
        /// Read through an IReadSetting&lt;string&gt; cast; its Value is handed to the rule builder
        /// each time a low rule is cloned.
        /// </summary>
        private readonly ILowActionNameSetting lowActionNameSetting;
        private readonly IRecordActionRuleParser recordActionRuleParser;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly ICameraConverter cameraConverter;

        public ActionRuleService(
            IActionRuleClient actionRuleClient,
            IStreamProfileSettingsService streamProfileSettingsService,
            IStreamProfileService streamProfileService,
            ILowActionNameSetting lowActionNameSetting,
            IRecordActionRuleParser recordActionRuleParser,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IActionRuleFilterer actionRuleFilterer,
            ICameraConverter cameraConverter)
        {
            this.actionRuleClient = actionRuleClient;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.streamProfileService = streamProfileService;
            this.lowActionNameSetting = lowActionNameSetting;
            this.recordActionRuleParser = recordActionRuleParser;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.actionRuleFilterer = actionRuleFilterer;
            this.cameraConverter = cameraConverter;
        }

        /// <summary>
        /// The inner call resolves to the private VapixDevice overload below, not to this method,
        /// so the device is listed once and only rules the filterer counts as recording rules come
        /// back.
        /// </summary>
        public Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(
            Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            var vapixDevice = this.cameraConverter.ToVapixDevice(device);
            return ListAllRecordingActionRulesOnDeviceAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Replaces rules by name: every rule on the device whose name exactly matches a new rule's
        /// name is removed, then all new rules are added. An empty input returns before any device
        /// call. Example: updating rule "A" on a device holding two rules named "A" removes both
        /// and adds one.
        /// </summary>
        public async Task UpdateActionRulesAsync(
            Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            Parameter.RequiresNotNull(actionRules, "actionRules");
            // Every element must be non-null because each rule's name is read below.
            Parameter.Requires(actionRules.All(ar => ar != null));

            if (!actionRules.Any())
            {
                return;
            }

            Log.Info("Updates action rules on device {0}", device);
            var names = actionRules.Select(rule => rule.Name);
            IReadOnlyList<ActionRule> nonUniqueActionRules = await GetActionRulesByExactNameAsync(device, names, ct);
            // Removing first means the added rules are the only ones left under these names.
            await RemoveActionRulesAsync(device, nonUniqueActionRules, ct);
            await AddActionRulesAsync(device, actionRules, ct);
        }

        /// <summary>
        /// Returns false with nothing written when no device rule matches a given name; otherwise
        /// true once the matches have been rewritten as disabled.
        /// </summary>
        public async Task<bool> DisableActionRulesAsync(Device device, IEnumerable<string> ruleNamesToDisable, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            Parameter.RequiresNotNull(ruleNamesToDisable, "ruleNamesToDisable");

            var rulesToDisable = await GetActionRulesByExactNameAsync(device, ruleNamesToDisable, ct);
            // Resolves to the private overload taking ActionRule objects, since the found list is
            // not a sequence of strings.
            return await DisableActionRulesAsync(device, rulesToDisable, ct);
        }

        /// <summary>
        /// True when at least one rule on the device carries exactly the camera's low rule name,
        /// enabled or not.
        /// </summary>
        public async Task<bool> IsLowActionRulePresentAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, "camera");
            var actionRules = await RetrieveLowActionRulesAsync(camera, ct);
            return actionRules.Any();
        }

        /// <summary>
        /// Turning multistreaming on refreshes low rules only when the camera allows it; on a
        /// camera that doesn't, nothing changes. Turning it off removes every rule with the low
        /// name, whatever the camera.
        /// </summary>
        public async Task UpdateLowActionRuleSwitchAsync(VapixCamera camera, bool isMultistreamingEnabled, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, "camera");

            if (isMultistreamingEnabled)
            {
                if (IsMultiStreamingPossibleForCamera(camera))
                {
                    await UpdateLowActionRulesAsync(camera, ct);
                }
            }
            else
            {
                var actionRules = await RetrieveLowActionRulesAsync(camera, ct);
                await RemoveActionRulesAsync(camera.Device, actionRules, ct);
            }
        }

        public bool IsMultistreamingSupported(VapixCamera camera,
            IEnumerable<Resolution> resolutions, bool isStorageSet)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(resolutions, "resolutions");

            // All three must hold: storage is set, at least one resolution is high enough, and the
            // camera allows multistreaming; an empty resolution list gives false.
            return isStorageSet && resolutions.Any(resolution => resolution.IsHighEnoughForMultistream)
                && IsMultiStreamingPossibleForCamera(camera);
        }

        /// <summary>
        /// Does nothing on a camera that can't multistream or has no low rule yet. A given
        /// newStorageId lets a low rule that stays disabled be rebuilt for that storage instead of
        /// only being disabled.
        /// </summary>
        public async Task UpdateLowActionRulesIfPresentAsync(
            VapixCamera camera, CancellationToken ct, string newStorageId = null)
        {
            Parameter.RequiresNotNull(camera, "camera");
            if (!IsMultiStreamingPossibleForCamera(camera))
            {
                return;
            }

            var containsLowRules = await IsLowActionRulePresentAsync(camera, ct);
            if (containsLowRules)
            {
                await UpdateLowActionRulesAsync(camera, ct, newStorageId);
            }
        }

        public async Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, "camera");

            Log.Info("Getting action template IDs.");
            var ids = await this.actionRuleClient.GetActionTemplateIdsAsync((VapixDevice)camera, ct);
            // Copies the ids into a list so the result can be returned as an IReadOnlyList.
            return ids.ToList();
        }

        public async Task RemoveAllAccActionRulesOnDeviceAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");

            Log.Info($"Removing all ACC action rules on {device}.");

            var vapixDevice = this.cameraConverter.ToVapixDevice(device);
            var allActionRules = await this.actionRuleClient.ListActionRulesAsync(vapixDevice, ct);

            // The full rule list is filtered, so ACC rules are found whether or not they are
            // recording rules.
            var accActionRules = this.actionRuleFilterer.FilterOnAccActionRules(allActionRules);

            await RemoveActionRulesAsync(device, accActionRules, ct);
        }

        private static bool IsMultiStreamingPossibleForCamera(VapixCamera camera)
        {
            // True for video source 0 on any device, and for any source on a device that isn't a
            // multiple-view device; for example source 2 on a multiple-view device gives false.
            return camera.VideoSourceIndex == 0 || camera.IsMultipleViewDevice == false;
        }

        /// <summary>
        /// Existing low rules are split out by exact name, and the remaining recording rules that
        /// are enabled and named as the continuous or motion rule become the candidates. If a low
        /// rule is needed the candidates are cloned into low rules; otherwise the full recording
        /// list, low rules included, goes to the disabled path.
        /// </summary>
        private async Task UpdateLowActionRulesAsync(VapixCamera camera, CancellationToken ct, string newStorageId = null)
        {
            var actionRules = await ListAllRecordingActionRulesOnDeviceAsync((VapixDevice)camera, ct);

            var lowRules = actionRules
                .Where(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetLowActionRuleName(camera)))
                .ToList();

            var enabledRules = actionRules
                .Except(lowRules)
                .Where(rule => IsMotionOrContinuousEnabled(camera, rule))
                .ToList();

            var isLowRuleNeeded = await IsLowRuleNeededAsync(camera, enabledRules, ct);
            if (isLowRuleNeeded)
            {
                await EnableLowActionRulesAsync(camera, enabledRules, lowRules, ct);
            }
            else
            {
                await CreateDisabledLowActionRulesAsync(camera, actionRules, newStorageId, ct);
            }
        }

        private async Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(
            VapixDevice device, CancellationToken ct)
        {
            var allActionRules = await actionRuleClient.ListActionRulesAsync(device, ct);
            return actionRuleFilterer.FilterOnRecordingActionRules(allActionRules);
        }

        /// <summary>
        /// Matches against all device rules, not only recording rules, so any rule with the low
        /// name counts.
        /// </summary>
        private Task<IReadOnlyList<ActionRule>> RetrieveLowActionRulesAsync(VapixCamera camera, CancellationToken ct)
        {
            var lowRuleName = recordActionRuleNameBuilder.GetLowActionRuleName(camera);
            return GetActionRulesByExactNameAsync((VapixDevice)camera, new[] { lowRuleName }, ct);
        }

        private bool IsMotionOrContinuousEnabled(VapixCamera device, ActionRule rule)
        {
            // Disabled rules and rules with any other name are rejected, whatever they record.
            return rule.IsEnabled && (rule.Name == recordActionRuleNameBuilder.GetContinuousActionRuleName(device)
                || rule.Name == recordActionRuleNameBuilder.GetMotionActionRuleName(device));
        }

        /// <summary>
        /// A low rule is needed only when there is at least one candidate, all candidates share one
        /// name, none already records a profile whose name contains the default low prefix, and the
        /// high profile's resolution is high enough. Example: enabled continuous and motion rules
        /// have different names, so the result is false without querying the profile.
        /// </summary>
        private async Task<bool> IsLowRuleNeededAsync(VapixCamera camera, IEnumerable<ActionRule> enabledRules, CancellationToken ct)
        {
            // First is read only while a rule is being tested, so an empty list does not throw
            // here.
            var differentRulesExist = enabledRules.Contains(rule => rule.Name != enabledRules.First().Name);
            var lowProfilePresentInRecordingRules = enabledRules
                .Any(rule => recordActionRuleParser.ParseActionRuleStreamProfileName(rule)
                    .Contains(streamProfileSettingsService.GetDefaultLowProfileNamePrefix()));

            if (enabledRules.Any() && !differentRulesExist && !lowProfilePresentInRecordingRules)
            {
                var pixelCount = await GetPixelCountForHighResolutionAsync(camera, ct);
                return pixelCount.IsHighEnoughForMultistream;
            }

            return false;
        }

        private async Task EnableLowActionRulesAsync(VapixCamera camera, IEnumerable<ActionRule> enabledRules,
            IEnumerable<ActionRule> lowRules, CancellationToken ct)
        {
            // Each candidate is cloned with the camera's default low profile, the low rule name
            // and the setting value, keeping its enabled flag; a clone the builder can't produce
            // comes back null and is dropped.
            var clonedRules = enabledRules
                .Select(rule => RecordActionRuleBuilder.TryUpdateActionRuleWithStreamProfile(
                    camera,
                    rule,
                    streamProfileSettingsService.GetDefaultLowProfileName(camera),
                    this.recordActionRuleNameBuilder.GetLowActionRuleName(camera),
                    ((IReadSetting<string>)this.lowActionNameSetting).Value,
                    rule.IsEnabled))
                .Where(lowRule => lowRule != null)
                .ToList();

            // All existing low rules are removed before the clones are added, so the low name ends
            // up holding only the new clones.
            await RemoveActionRulesAsync(camera.Device, lowRules, ct);
            await AddActionRulesAsync(camera.Device, clonedRules, ct);
        }

        /// <summary>
        /// Existing low rules are disabled when no new storage is given and rebuilt for the new
        /// storage when one is; with no low rule at all, one disabled low rule is cloned from the
        /// first recording rule.
        /// </summary>
        private async Task CreateDisabledLowActionRulesAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules,
            string newStorageId, CancellationToken ct)
        {
            var existingLowRules = actionRules
                .Where(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetLowActionRuleName(camera)))
                .ToList();

            if (existingLowRules.Any())
            {
                if (newStorageId == null)
                {
                    // Only enabled low rules are passed, so disabled ones are not rewritten; with
                    // none enabled nothing is written.
                    await DisableActionRulesAsync(camera.Device, existingLowRules.Where(rule => rule.IsEnabled), ct);
                }
                else
                {
                    var newLowActionRules = RecordActionRuleBuilder.TryUpdateActionRulesWithStorage(existingLowRules,
                        newStorageId).Where(rule => rule != null);
                    var newLowActionRuleNames = newLowActionRules.Select(newRule => newRule.Name);
                    // Only old rules whose name reappears among the rebuilt ones are removed, so
                    // an old rule the builder could not rebuild stays on the device.
                    var rulesToRemove = existingLowRules.Where(lowRule => newLowActionRuleNames.Contains(lowRule.Name));
                    await RemoveActionRulesAsync(camera.Device, rulesToRemove, ct);
                    await AddActionRulesAsync(camera.Device, newLowActionRules, ct);
                }
            }
            else
            {
                // With no recording rules there is no rule to clone from.
                if (!actionRules.Any())
                {
                    return;
                }

                // The source is whichever recording rule comes first in list order, and the clone
                // is written disabled.
                var disabledLowRule = RecordActionRuleBuilder.TryUpdateActionRuleWithStreamProfile(camera,
                    actionRules.First(),
                    streamProfileSettingsService.GetDefaultLowProfileNamePrefix(),
                    recordActionRuleNameBuilder.GetLowActionRuleName(camera),
                    ((IReadSetting<string>)lowActionNameSetting).Value, false);

                if (disabledLowRule == null)
                {
                    Log.Warn("Cannot clone action rule");
                    return;
                }

                await AddActionRulesAsync(camera.Device, new[] { disabledLowRule }, ct);
            }
        }

        private async Task<bool> DisableActionRulesAsync(Device device, IEnumerable<ActionRule> rulesToDisable,
            CancellationToken ct)
        {
            if (!rulesToDisable.Any())
            {
                return false;
            }

            // Each copy keeps every property of its original except IsEnabled, which is false.
            var rulesToWrite = rulesToDisable.Select(actionRule => new ActionRule(actionRule.Name, false,
                actionRule.Action, actionRule.FailoverAction, actionRule.ActivationTimeout,
                actionRule.StartEventDescription, actionRule.ConditionDescriptions, actionRule.ScheduleIds));
            await RemoveActionRulesAsync(device, rulesToDisable, ct);
            // The copies are built from the rule objects in hand, so removing the originals first
            // does not affect them.
            await AddActionRulesAsync(device, rulesToWrite.ToList(), ct);
            return true;
        }

        /// <summary>
        /// One client call per rule, in sequence; an exception stops the loop, leaving earlier
        /// rules removed and later ones in place.
        /// </summary>
        private async Task RemoveActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules,
            CancellationToken ct)
        {
            Log.Debug("Removing {0} action rules on {1}", actionRules.Count(), device);
            foreach (var actionRule in actionRules)
            {
                Log.Info("Removing action rule {0} on {1}", actionRule.Name, device);
                var vapixDevice = this.cameraConverter.ToVapixDevice(device);
                await this.actionRuleClient.RemoveActionRuleAsync(vapixDevice, actionRule, ct);
            }
        }

        /// <summary>
        /// Adds in input order, one call per rule, enumerating the sequence once for the count and
        /// again for the loop.
        /// </summary>
        private async Task AddActionRulesAsync(
            Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Log.Debug($"Adding {actionRules.Count()} action rules on {device}.");
            foreach (ActionRule actionRule in actionRules)
            {
                Log.Info($"Adding action rule {actionRule.Name} enabled={actionRule.IsEnabled} on {device}.");
                var vapixDevice = this.cameraConverter.ToVapixDevice(device);
                await this.actionRuleClient.AddActionRuleAsync(vapixDevice, actionRule, ct);
            }
        }

        /// <summary>
        /// Keeps every device rule whose name equals a given name by ordinal, case-sensitive
        /// comparison; duplicate names on the device are all returned, and an empty name list
        /// yields an empty list.
        /// </summary>
        private async Task<IReadOnlyList<ActionRule>> GetActionRulesByExactNameAsync(
            VapixDevice device, IEnumerable<string> actionRuleNames, CancellationToken ct)
        {
            var actionRules = await actionRuleClient.ListActionRulesAsync(device, ct);
            var filteredRules = actionRules.Where(rule => actionRuleNames.Any(actionRuleName => rule.Name.Equals(actionRuleName))).ToList();
            return filteredRules;
        }

        private async Task<IReadOnlyList<ActionRule>> GetActionRulesByExactNameAsync(
            Device device, IEnumerable<string> actionRuleNames, CancellationToken ct)
        {
            var vapixDevice = this.cameraConverter.ToVapixDevice(device);
            var actionRules = await actionRuleClient.ListActionRulesAsync(vapixDevice, ct);
            var filteredRules = actionRules.Where(rule =>
                actionRuleNames.Any(actionRuleName => rule.Name.Equals(actionRuleName))).ToList();
            return filteredRules;
        }

        /// <summary>
        /// Returns the video resolution of the camera's default high profile, or
        /// Resolution.UnknownResolution when that profile isn't found.
        /// </summary>
        private async Task<Resolution> GetPixelCountForHighResolutionAsync(
            VapixCamera camera, CancellationToken ct)
        {
            var highStreamProfile = await this.streamProfileService.TryGetStreamProfileAsync(camera,
                this.streamProfileSettingsService.GetDefaultHighProfileName(camera), ct);

            return highStreamProfile == null
                ? Resolution.UnknownResolution
                : highStreamProfile.VideoResolution;
        }
    }
}
