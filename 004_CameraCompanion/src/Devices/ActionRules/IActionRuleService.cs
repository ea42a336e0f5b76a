/*
 * Manages action rules on a device: it lists recording rules for a serial number, creates,
 * updates, enables, disables and removes rules, and reads template ids, with every call async and
 * cancellable.
 */
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules
{
    public interface IActionRuleService
    {
        Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(
            Device onDevice,
            string forSerialNumber,
            CancellationToken ct);

        Task UpdateActionRulesAsync(Device onDevice, IEnumerable<ActionRule> actionRules, CancellationToken ct);

        Task CreateOrUpdateLowActionRuleAsync(Device onDevice, VapixCamera camera, bool isMultiStreamingEnabled, IEnumerable<ActionRule> actionRules, CancellationToken ct);
        
        /// <summary>
        /// The token comes before newStorageId because optional parameters must come last; leaving
        /// the argument out passes null.
        /// </summary>
        Task UpdateLowActionRulesIfPresentAsync(Device onDevice, Camera camera, CancellationToken ct, string newStorageId = null);

        Task UpdateLowActionRulesIfPresentAsync(Device onDevice, VapixCamera vapixCamera, CancellationToken ct, string newStorageId = null);

        Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(Device device, CancellationToken ct);

        Task RemoveAllAccActionRulesOnDeviceAsync(Device onDevice, string forSerialNumber, CancellationToken ct);

        /// <summary>
        /// This overload takes rule names, while the one below takes ActionRule objects, so a bare
        /// null argument would be ambiguous between them.
        /// </summary>
        Task<bool> DisableActionRulesAsync(Device onDevice, IEnumerable<string> actionRuleNames, CancellationToken ct);
        
        /// <summary>
        /// Takes a VapixCamera only, unlike the update overloads, which accept either camera type.
        /// </summary>
        Task<bool> IsLowActionRulePresentAsync(Device onDevice, VapixCamera vapixCamera, CancellationToken ct);

        Task<bool> EnableActionRulesAsync(Device onDevice, IEnumerable<ActionRule> actionRules, CancellationToken ct);

        Task<bool> DisableActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct);
    }
}
