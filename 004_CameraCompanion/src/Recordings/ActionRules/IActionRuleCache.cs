/*
 * Asynchronously returns the action rules of a device, keyed by serial number, as a read-only
 * collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Recordings.ActionRules
{
    internal interface IActionRuleCache
    {
        Task<IReadOnlyCollection<ActionRule>> GetActionRulesAsync(string serialNumber);
    }
}
