/*
 * Declares asynchronous lookup of action rules for an NVR serial, returned as a read-only
 * collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    internal interface INvrActionRuleCache
    {
        Task<IReadOnlyCollection<ActionRule>> GetAsync(string serial);
    }
}
