/*
 * Classifies an action rule as custom when its start event or any of its conditions uses a topic
 * filter containing the VirtualInput marker.
 */
using System.Linq;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules
{
    public static class ActionRuleExtensions
    {
        private const string CustomActionIdentifier = "VirtualInput";
        
        public static bool IsCustomAction(this ActionRule actionRule)
        {
            // A rule with no start event yields null here, which compares unequal to true, so the
            // condition check still runs.
            if (actionRule.StartEventDescription?.TopicFilter.Contains(CustomActionIdentifier) == true)
            {
                return true;
            }

            return actionRule.ConditionDescriptions?.Any(cd => cd.TopicFilter.Contains(CustomActionIdentifier)) == true;
        }        
    }
}
