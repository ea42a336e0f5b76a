/*
 * Reads recording settings back out of action rules: scheduled configurations for continuous and
 * motion recording, the stream profile name of one rule, a storage id, and the motion recording
 * type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordActionRuleParser
    {
        Task<ScheduledRecordConfiguration> ParseContinuousActionRuleAsync(string deviceSerialNumber, IEnumerable<ActionRule> actionRules, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        Task<ScheduledRecordConfiguration> ParseMotionActionRuleAsync(string serialNumber, IEnumerable<ActionRule> actionRules, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        Task<string> ParseActionRuleStreamProfileNameAsync(ActionRule actionRule, bool isMultiplePortDevice, bool isMultipleViewDevice);

        /// <summary>
        /// Synchronous, unlike the stream profile parser, and returns a single storage id for the
        /// whole rule sequence.
        /// </summary>
        string ParseActionRuleStorageId(IEnumerable<ActionRule> actionRules);

        RecordingType GetMotionRecordingType(IEnumerable<ActionRule> recordingActionRules);
    }
}
