/*
 * Installs LED status-indication action rules that make a camera's LED react when a recording disk
 * becomes unavailable. InstallStatusAsync collects the distinct non-streaming disk IDs of cameras
 * sharing one serial number and passes them to UpdateStatusAsync. UpdateStatusAsync first removes
 * stale LED rules, then reads the device's action template IDs and adds one rule per disk. Each
 * rule pairs an LED action, picked by template support, with a storage disruption or storage
 * availability condition, depending on which event the device describes. A rejected add is retried
 * once after a fixed delay.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.ActionRules.Actions;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.ActionRules.Actions.V2;
    using Axis.Vapix.ActionRules.Events;
    using CameraCompanion.Common.Delay;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Wrappers.Vapix.ActionRules;
    using global::Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Action = Axis.Vapix.ActionRules.Actions.Action;

    /// <inheritdoc />
    internal class StatusInstallation : IStatusInstallation
    {
        /// <summary>
        /// Wait before the single retry in AddActionRuleAsync.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(25);
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;
        private readonly IRuleConditionExistService ruleConditionService;
        private readonly ILedActionRuleNameBuilder ledActionRuleNameBuilder;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly IDelayService delayService;

        public StatusInstallation(
            IActionRuleClientWrapper actionRuleClientWrapper,
            IRuleConditionExistService ruleConditionService,
            ILedActionRuleNameBuilder ledActionRuleNameBuilder,
            IActionRuleFilterer actionRuleFilterer,
            IDelayService delayService)
        {
            this.actionRuleClientWrapper = actionRuleClientWrapper;
            this.ruleConditionService = ruleConditionService;
            this.ledActionRuleNameBuilder = ledActionRuleNameBuilder;
            this.actionRuleFilterer = actionRuleFilterer;
            this.delayService = delayService;
        }

        /// <inheritdoc/>
        public async Task InstallStatusAsync(IEnumerable<InstallCamera> camerasSameSerial)
        {
            // The collection must be non-null and non-empty, because First() is called on it
            // later.
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());
            // Example: two cameras on disk "D1" plus one camera with stream storage gives ["D1"],
            // since streaming storage is skipped and Distinct collapses the repeat.
            var diskIds =
                camerasSameSerial.Select(c => c.StorageInformation)
                    .OfType<UsableStorageInformation>()
                    .Where(storage => !(storage is StreamStorageInfo)) // It is ok to have multiple streaming diskids
                    .Select(c => c.DiskId)
                    .Distinct()
                    .ToList();

            // With no local disk, no rules are touched, but success is still logged below.
            if (diskIds.Any())
            {
                try
                {
                    // All cameras share one serial, so the first one stands for the physical
                    // device.
                    var cameraSerialNumberDevice = camerasSameSerial.First();
                    await UpdateStatusAsync(cameraSerialNumberDevice.ToDevice(), diskIds, CancellationToken.None);
                }
                catch (VapixException e)
                {
                    var message = FormattableString.Invariant(
                        $"Failed to update LED action rule on device {camerasSameSerial.First()} Error: {e}");
                    Log.Warn(message);
                    // Only VapixException is wrapped with StatusIndicationInstallationError; other
                    // exceptions propagate unchanged.
                    throw new CameraInstallException(
                        message,
                        CameraInstallStatus.StatusIndicationInstallationError,
                        e);
                }
            }

            Log.Info("Status indication installed on camera {0}", string.Join(",", camerasSameSerial));
        }

        /// <inheritdoc/>
        public async Task UpdateStatusAsync(Device device, IEnumerable<string> diskIds, CancellationToken ct)
        {
            // Empty or whitespace IDs are rejected before any rule is removed.
            Parameter.Requires(diskIds.All(did => !string.IsNullOrWhiteSpace(did)));
            // Removal runs before adding, so a repeated call replaces each disk's rule instead of
            // stacking a second copy.
            await this.RemoveLedActionRulesAsync(device, diskIds, ct);
            // Template IDs are fetched once and shared by every disk in the loop.
            var templateIds = await this.actionRuleClientWrapper.GetActionTemplateIdsAsync(device, ct);

            foreach (var diskId in diskIds)
            {
                await this.AddActionRuleAsync(device, diskId, templateIds, ct);
            }

            Log.Info("Status indication installed on camera {0}", device);
        }

        private async Task RemoveLedActionRulesAsync(Device device, IEnumerable<string> diskIds, CancellationToken ct)
        {
            var actionRules = await this.actionRuleClientWrapper.ListActionRulesAsync(
                                  device,
                                  ct);

            // Recording rules for this serial show which disks are still recorded to.
            var recordingActions = this.actionRuleFilterer.FilterOnRecordingActionRules(device.SerialNumber, actionRules)
                .Select(actionRule => actionRule.Action)
                .ToList();
            var idsOfUsedDisks = GetUsedDiskIds(recordingActions);

            var ledActionRules = this.actionRuleFilterer.FilterOnLedActionRules(device.SerialNumber, actionRules);

            // An LED rule is deprecated when its name contains none of the used disk IDs. Example:
            // if recording uses only disk A, a rule naming only disk B is removed. With no
            // recording actions, every LED rule matches.
            var deprecatedCamleUnitLedRules = ledActionRules.Where(
                actionRule => !idsOfUsedDisks.Any(diskId => actionRule.Name.Contains(diskId)));

            // Rules carrying the exact name about to be recreated are removed too, even if their
            // disk is still in use.
            var ledRules = ledActionRules.Where(r => diskIds.Select(this.ledActionRuleNameBuilder.GetLedActionRuleName)
                .Contains(r.Name));
            // A rule matching both filters is removed only once.
            var rulesToRemove = deprecatedCamleUnitLedRules.Concat(ledRules)
                .DistinctBy(r => r.Id);

            foreach (var ruleToRemove in rulesToRemove)
            {
                Log.Info($"Removing action rule with id {ruleToRemove.Id} and name {ruleToRemove.Name} on {device}");
                await this.actionRuleClientWrapper.RemoveActionRuleAsync(device, ruleToRemove, ct);
            }
        }

        /// <summary>
        /// Collects storage IDs from the three record-to-local-storage action types; any other
        /// action type is ignored. The result is lazy and is re-enumerated for each LED rule
        /// checked.
        /// </summary>
        private static IEnumerable<string> GetUsedDiskIds(IList<Action> recordingActions)
        {
            return recordingActions
                .OfType<RecordToLocalStorage>()
                .Select(action => action.StorageId)
                .Concat(recordingActions.OfType<RecordToLocalStorageFixed>().Select(action => action.StorageId))
                .Concat(recordingActions.OfType<RecordToLocalStorageUnlimited>().Select(action => action.StorageId));
        }

        private async Task AddActionRuleAsync(Device device, string diskId, IList<string> actionTemplateIds, CancellationToken ct)
        {
            // A device without an LED template is skipped with a warning, yet UpdateStatusAsync
            // still logs success.
            var ledAction = GetLedAction(actionTemplateIds);
            if (ledAction == null)
            {
                Log.Warn($"Camera {device} does not support LED actions");
                return;
            }

            // Event descriptions are fetched again for each disk.
            var eventDescriptions = await this.actionRuleClientWrapper.GetEventDescriptionsAsync(device, ct);
            var actionRule = this.CreateDiskNotAvailableRule(diskId, ledAction, eventDescriptions);
            // A null rule means the device offers neither storage event, and this was already
            // logged.
            if (actionRule == null)
            {
                return;
            }

            Log.Info("Adding action rule {0} {1}, {2} to {3}", actionRule.Name, actionRule.Action.Name, actionRule.Action.TemplateType, device);
            try
            {
                await this.actionRuleClientWrapper.AddActionRuleAsync(device, actionRule, ct);
            }
            catch (VapixProtocolException e)
            {
                // Only VapixProtocolException is retried, and only once; a second failure
                // propagates to the caller.
                Log.Info($"Failed to add action rule on device {device}.Error: {e} Retrying.");
                await this.delayService.WaitAsync(RetryDelay, ct);
                await this.actionRuleClientWrapper.AddActionRuleAsync(device, actionRule, ct);
            }
        }

        private static Action GetLedAction(ICollection<string> actionTemplateIds)
        {
            // The V1 action wins when both templates are present.
            if (actionTemplateIds.Contains(LedControl.TemplateId)) return StatusActionRuleApi.LedActionV1;
            if (actionTemplateIds.Contains(LedControlUnlimited.TemplateId)) return StatusActionRuleApi.LedActionV2;
            return null;
        }

        private ActionRule CreateDiskNotAvailableRule(string diskId, Action ledAction, IEnumerable<Topic> eventDescriptions)
        {
            EventDescription eventDescription;

            // The disruption event is preferred, with true as its flag; the fallback is the
            // availability event with false. Both describe the disk being unavailable.
            if (this.ruleConditionService.SupportsStorageDisruptionEvent(eventDescriptions))
            {
                eventDescription = RuleConditionApi.StorageDisruptionEvent(diskId, true);
            }
            else if (this.ruleConditionService.SupportsStorageAvailableEvent(eventDescriptions))
            {
                eventDescription = RuleConditionApi.StorageAvailableEvent(diskId, false);
            }
            else
            {
                Log.Error("No known event possibilities detected.");
                return null;
            }

            // The same name builder is used during removal, so a later call finds and replaces
            // this rule.
            var actionRuleName = this.ledActionRuleNameBuilder.GetLedActionRuleName(diskId);
            // The rule is created enabled and has exactly one condition.
            return new ActionRule(actionRuleName, true, ledAction, conditions: new List<EventDescription> { eventDescription });
        }
    }
}
