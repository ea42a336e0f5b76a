/*
 * Upgrades a camera's motion-triggered recording rules to VMD 3, either as an installation plugin
 * or through a direct call. Cameras without VMD 3 support are skipped, and VAPIX errors only
 * produce a warning. The camera's motion action rule is inspected to decide whether it uses VMD 1,
 * VMD 2 or already VMD 3. The upgrade installs and starts VMD 3; coming from VMD 2, it also
 * carries the configuration over and uninstalls VMD 2. Finally, every recording rule whose name
 * starts with the configured motion prefix has its motion condition replaced by a VMD 3 condition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Settings;
using Vmd2Configuration = CameraCompanion.Recordings.MotionDetection.Private.Vmd2.Vmd2Configuration;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// Holds no per-camera state; each call works only through the injected services.
    /// </summary>
    internal class VmdUpgrader : IVmdUpgrader, IAcapInstallationPlugin
    {
        private readonly IVmd2ApplicationService vmd2ApplicationService;

        private readonly IVmd3ApplicationService vmd3ApplicationService;

        private readonly IVmd2ConfigurationService vmd2ConfigurationService;

        private readonly IVmd3ConfigurationService vmd3ConfigurationService;

        private readonly IActionRuleService actionRuleService;

        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;

        private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public VmdUpgrader(IVmd2ApplicationService vmd2ApplicationService, IVmd3ApplicationService vmd3ApplicationService, IVmd2ConfigurationService vmd2ConfigurationService, IVmd3ConfigurationService vmd3ConfigurationService, IActionRuleService actionRuleService, IRecordActionRuleNameBuilder recordActionRuleNameBuilder, IMotionActionRuleNameSetting motionActionRuleNameSetting, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.vmd2ApplicationService = vmd2ApplicationService;
            this.vmd3ApplicationService = vmd3ApplicationService;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.actionRuleService = actionRuleService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Plugin entry point: validates the device and delegates to UpgradeToVmd3Async.
        /// </summary>
        public async Task InstallApplicationAsync(InstallCamera device, IEnumerable<CameraApplication> installedApplications, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            await UpgradeToVmd3Async(device, ct);
        }

        /// <summary>
        /// Only VapixException is caught and logged, so cancellation and other exceptions still
        /// reach the caller.
        /// </summary>
        public async Task UpgradeToVmd3Async(InstallCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, "camera");
            // The capability check needs no device call, so unsupported cameras are never
            // converted or queried.
            if (camera.DeviceCapabilities.HasVmd3Support)
            {
                try
                {
                    VapixCamera vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
                    await TryUpgradeToVmd3Async(vapixCamera, ct);
                }
                catch (Axis.Vapix.VapixException exception)
                {
                    Log.Warn("Failed to upgrade to VMD 3 {0}, {1}", camera, exception);
                }
            }
            else
            {
                Log.Info("VMD 3 upgrade not supported on {0}", camera);
            }
        }

        private async Task TryUpgradeToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            Log.Info("Checking if upgrade to VMD 3 is needed on {0}", camera);
            // NotSupported covers three cases: no motion rule, a rule already on VMD 3, and a rule
            // with no recognised motion condition. Each of them only logs.
            switch (await GetUpgradeVersionAsync(camera, ct))
            {
                case UpgradeFromVersion.Vmd1:
                    Log.Info("Upgrading from VMD 1 to VMD 3 on {0}", camera);
                    await UpgradeVmd1ToVmd3Async(camera, ct);
                    break;
                case UpgradeFromVersion.Vmd2:
                    Log.Info("Upgrading from VMD 2 to VMD 3 on {0}", camera);
                    await UpgradeVmd2ToVmd3Async(camera, ct);
                    break;
                case UpgradeFromVersion.NotSupported:
                    Log.Info("VMD 3 upgrade not supported on {0}", camera);
                    break;
            }
        }

        /// <summary>
        /// VMD 3 is checked first, so a rule already using VMD 3 is left alone even if it holds
        /// older conditions. VMD 2 is tried before VMD 1, so a rule with both conditions and VMD 2
        /// installed is upgraded as VMD 2.
        /// </summary>
        private async Task<UpgradeFromVersion> GetUpgradeVersionAsync(VapixCamera camera, CancellationToken ct)
        {
            IList<EventDescription> eventDescriptions = await GetMotionActionRuleEventDescriptionsAsync(camera, ct);
            if (!eventDescriptions.Any())
            {
                Log.Info("No event descriptions found on {0}", camera);
                return UpgradeFromVersion.NotSupported;
            }
            if (await IsMotionActionRuleConfiguredWithVmd3Async(camera.Device, eventDescriptions, ct))
            {
                Log.Info("Action rules already configured with VMD 3 on {0}", camera);
                return UpgradeFromVersion.NotSupported;
            }
            if (await IsMotionActionRuleConfiguredWithVmd2Async(camera.Device, eventDescriptions, ct))
            {
                return UpgradeFromVersion.Vmd2;
            }
            if (IsMotionActionRuleConfiguredWithVmd1(eventDescriptions))
            {
                return UpgradeFromVersion.Vmd1;
            }
            return UpgradeFromVersion.NotSupported;
        }

        /// <summary>
        /// Finds only the rule whose name exactly equals the camera's motion rule name. When that
        /// rule is absent, an empty list is returned, which the caller reports as NotSupported.
        /// </summary>
        private async Task<IList<EventDescription>> GetMotionActionRuleEventDescriptionsAsync(VapixCamera camera, CancellationToken ct)
        {
            IReadOnlyList<ActionRule> recordingActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera.Device, ct);
            string motionActionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);
            ActionRule actionRule = recordingActionRules.FirstOrDefault((ActionRule ar) => ar.Name.Equals(motionActionRuleName));
            return actionRule?.ConditionDescriptions ?? new List<EventDescription>();
        }

        /// <summary>
        /// A VMD 3 condition counts only if the VMD 3 application is also installed; otherwise the
        /// VMD 2 and VMD 1 checks follow.
        /// </summary>
        private async Task<bool> IsMotionActionRuleConfiguredWithVmd3Async(Device device, IEnumerable<EventDescription> eventDescriptions, CancellationToken ct)
        {
            if (!await vmd3ApplicationService.IsApplicationInstalledAsync(device, ct))
            {
                Log.Debug("VMD 3 not installed on {0}", device);
                return false;
            }
            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection3);
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd2Async(Device device, IEnumerable<EventDescription> eventDescriptions, CancellationToken ct)
        {
            if (!await vmd2ApplicationService.IsApplicationInstalledAsync(device, ct))
            {
                Log.Debug("VMD 2 not installed on {0}", device);
                return false;
            }
            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection2);
        }

        /// <summary>
        /// Unlike the VMD 2 and VMD 3 checks, no application is queried, only the conditions.
        /// </summary>
        private static bool IsMotionActionRuleConfiguredWithVmd1(IEnumerable<EventDescription> eventDescriptions)
        {
            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotion);
        }

        private async Task UpgradeVmd1ToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            // If VMD 3 does not reach status Ok, the rules are left unchanged.
            if (await vmd3ApplicationService.InstallAndStartAsync(camera.Device, ct) != CameraApplicationStatus.Ok)
            {
                return;
            }
            await UpdateActionRulesAsync(camera, ct);
        }

        private async Task UpgradeVmd2ToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            // The VMD 2 configuration is read while VMD 2 is still installed, before the uninstall
            // a few steps later.
            Vmd2Configuration vmd2Configuration = await vmd2ConfigurationService.GetConfigurationAsync(camera, ct);
            if (await vmd3ApplicationService.InstallAndStartAsync(camera.Device, ct) != CameraApplicationStatus.Ok)
            {
                return;
            }
            // VMD 2 is removed only after VMD 3 reports Ok, so a failed install leaves VMD 2 in
            // place.
            await vmd2ApplicationService.UninstallAsync(camera.Device, ct);
            Vmd3Configuration cfg = vmd2Configuration.ToVmd3Configuration();
            await vmd3ConfigurationService.UpdateConfigurationAsync(camera, cfg, ct);
            await UpdateActionRulesAsync(camera, ct);
        }

        /// <summary>
        /// Rewrites all motion recording rules on the device, then calls
        /// UpdateLowActionRulesIfPresentAsync for the camera.
        /// </summary>
        private async Task UpdateActionRulesAsync(VapixCamera camera, CancellationToken ct)
        {
            IEnumerable<ActionRule> actionRulesWithVmd3ConditionDescriptions = GetActionRulesWithVmd3ConditionDescriptions(await GetMotionActionRulesAsync(camera.Device, ct), camera.IsMultiplePortButNotMultipleView);
            await actionRuleService.UpdateActionRulesAsync(camera.Device, actionRulesWithVmd3ConditionDescriptions, ct);
            await actionRuleService.UpdateLowActionRulesIfPresentAsync(camera, ct);
        }

        private async Task<IEnumerable<ActionRule>> GetMotionActionRulesAsync(Device device, CancellationToken ct)
        {
            // A prefix match, unlike the exact match used when detecting the version, so numbered
            // rules such as the prefix followed by "2" are rewritten too.
            return from actionRule in await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device, ct)
                   where actionRule.Name.StartsWith(((IReadSetting<string>)motionActionRuleNameSetting).Value)
                   select actionRule;
        }

        private static IEnumerable<ActionRule> GetActionRulesWithVmd3ConditionDescriptions(IEnumerable<ActionRule> motionActionRules, bool isMultiplePortButNotMultipleView)
        {
            return from actionRule in motionActionRules
                   select GetActionRuleWithVmd3ConditionDescriptions(actionRule, isMultiplePortButNotMultipleView);
        }

        /// <summary>
        /// Returns a new rule in which the VMD 1 and VMD 2 motion conditions are replaced by one
        /// VMD 3 condition; the input rule is not changed.
        /// </summary>
        private static ActionRule GetActionRuleWithVmd3ConditionDescriptions(ActionRule motionActionRule, bool isMultiplePortButNotMultipleView)
        {
            IList<EventDescription> list = motionActionRule.ConditionDescriptions.ToList();
            // Only the first VMD 1 condition and the first VMD 2 condition are removed; any
            // further duplicates remain.
            list.Remove(list.FirstOrDefault(RuleConditionApi.IsVideoMotion));
            list.Remove(list.FirstOrDefault(RuleConditionApi.IsVideoMotionDetection2));
            int activeWindowIndex = 0;
            // Only the name's last character is read. On a multi-port, single-view camera, a name
            // ending in "2" gives window index 1. A name ending in "12" also gives 1. A name
            // ending in a non-digit keeps index 0.
            if (isMultiplePortButNotMultipleView && int.TryParse(motionActionRule.Name.Last().ToString(global::System.Globalization.CultureInfo.InvariantCulture), out var index))
            {
                activeWindowIndex = index - 1;
            }
            // The VMD 3 condition is placed ahead of all remaining conditions.
            list.Insert(0, RuleConditionApi.VideoMotionDetection3Event(activeWindowIndex));
            return new ActionRule(motionActionRule.Name, motionActionRule.IsEnabled, motionActionRule.Action, motionActionRule.FailoverAction, motionActionRule.ActivationTimeout, motionActionRule.StartEventDescription, list, motionActionRule.ScheduleIds);
        }

        /// <summary>
        /// NotSupported is also returned when no upgrade is needed.
        /// </summary>
        private enum UpgradeFromVersion
        {
            NotSupported = 0,
            Vmd1 = 1,
            Vmd2 = 2
        }
    }
}
