/*
 * Declares operations for managing recording action rules on devices and cameras: listing,
 * updating, disabling and removing rules, checking and switching the low action rule, and reading
 * template ids. It also declares a synchronous check of multistreaming support based on
 * resolutions and storage state. Every operation except IsMultistreamingSupported is asynchronous
 * and takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IActionRuleService
    {
        Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(Device device, CancellationToken ct);
        Task UpdateActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct);
        
        /// <summary>
        /// Disables specified Camera Companion action rules.
        /// </summary>
        /// <returns>True if rules were disabled, false if no rule were disabled.</returns>
        Task<bool> DisableActionRulesAsync(Device device, IEnumerable<string> ruleNamesToDisable, CancellationToken ct);
        Task<bool> IsLowActionRulePresentAsync(VapixCamera camera, CancellationToken ct);
        Task UpdateLowActionRuleSwitchAsync(VapixCamera camera, bool isMultistreamingEnabled, CancellationToken ct);
        bool IsMultistreamingSupported(VapixCamera camera, IEnumerable<Resolution> resolutions, bool isStorageSet);
        /// <summary>
        /// newStorageId defaults to null, so callers may omit it; it is the only optional parameter
        /// in the interface and comes after the cancellation token.
        /// </summary>
        Task UpdateLowActionRulesIfPresentAsync(VapixCamera camera, CancellationToken ct, string newStorageId = null);
        Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(VapixCamera camera, CancellationToken ct);
        Task RemoveAllAccActionRulesOnDeviceAsync(Device device, CancellationToken ct);
    }
}
