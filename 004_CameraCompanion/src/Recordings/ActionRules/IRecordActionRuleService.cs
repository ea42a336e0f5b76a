/*
 * Asynchronously fetches a camera's action rules, either all of them or only the continuous,
 * motion or low ones, each as a read-only list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules
{
    internal interface IRecordActionRuleService
    {
        Task<IReadOnlyList<ActionRule>> GetActionRulesAsync(Camera camera);

        Task<IReadOnlyList<ActionRule>> GetContinuousActionRulesAsync(Camera camera);

        Task<IReadOnlyList<ActionRule>> GetMotionActionRulesAsync(Camera camera);

        Task<IReadOnlyList<ActionRule>> GetLowActionRulesAsync(Camera camera);
    }
}
