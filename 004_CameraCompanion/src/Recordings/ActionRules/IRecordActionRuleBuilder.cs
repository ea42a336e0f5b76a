/*
 * Declares how recording action rules are created and how existing ones are rewritten to use
 * another stream profile.
 */
using System.Collections.Generic;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Events;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.RecordingGroups;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordActionRuleBuilder
    {
        ActionRule UpdateActionRuleWithStreamProfile(VapixCamera camera, ActionRule actionRule, string newStreamProfileName);

        /// <summary>
        /// Besides the stream profile, this overload also sets the rule name, the action name and
        /// the enabled state.
        /// </summary>
        ActionRule UpdateActionRuleWithStreamProfile(VapixCamera camera, ActionRule actionRule, string newStreamProfileName, string newActionRuleName, string newActionName, bool isEnabled);

        /// <summary>
        /// Builds a rule from the available condition topics and the supported action templates.
        /// The trailing optional arguments, from schedule id to post-buffer, default to null, so
        /// callers pass only the ones they need.
        /// </summary>
        ActionRule CreateActionRule(string serialNumber, int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice, IEnumerable<Topic> availableConditions, IReadOnlyCollection<string> supportedActionTemplates, RecordingType recordingType, string diskId, string streamProfileName, bool isEnabled, string scheduleId = null, string motionDetectionWindowId = null, IEnumerable<EventDescription> currentConditionDescriptions = null, RecordingGroupId? recordingGroupId = null, int? preBuffer = null, int? postBuffer = null);
    }
}
