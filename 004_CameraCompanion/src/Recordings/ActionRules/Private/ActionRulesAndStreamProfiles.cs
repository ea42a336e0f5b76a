/*
 * Pairs a sequence of action rules with a sequence of stream profiles in a holder whose properties
 * only the constructor sets; Empty gives a pair of empty sequences.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ActionRulesAndStreamProfiles
    {
        public ActionRulesAndStreamProfiles(IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles)
        {
            // Both sequences go through Parameter.RequiresNotNull before being stored, and the
            // references passed in are kept as they are.
            Parameter.RequiresNotNull(actionRules);
            Parameter.RequiresNotNull(streamProfiles);
            
            ActionRules = actionRules;
            StreamProfiles = streamProfiles;
        }

        public IEnumerable<ActionRule> ActionRules { get; private set; }

        public IEnumerable<StreamProfile> StreamProfiles { get; private set; }

        public static ActionRulesAndStreamProfiles Empty()
        {
            return new ActionRulesAndStreamProfiles(Enumerable.Empty<ActionRule>(), Enumerable.Empty<StreamProfile>());
        }
    }
}
