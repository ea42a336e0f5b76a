/*
 * Rebuilds a recording configuration from a device's action rules for one video source, either
 * continuous or motion-triggered. Each public entry point asks the injected name builder for the
 * expected rule name, keeps every rule with that name, and then pulls each setting from the
 * actions of particular record-action types, usually taking the first match. The stream profile
 * name comes first from a "streamprofile=" option in the stream options. Failing that, it comes
 * from the default stream profile service, chosen by the quality held in a recording group id.
 * Nothing is cached between calls; the only state is the two injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules.Actions;
using Axis.Vapix.ActionRules.Actions.V1;
using Axis.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// Turns matched action rules into configuration values; every value except the stream profile
    /// is computed synchronously from the rules already passed in.
    /// </summary>
    internal class RecordActionRuleParser : IRecordActionRuleParser
    {
        /// <summary>
        /// Supplies the exact rule names the parser searches for, so a rule named any other way is
        /// never treated as a recording rule.
        /// </summary>
        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;

        public RecordActionRuleParser(IRecordActionRuleNameBuilder actionRuleNameBuilder,
            IDefaultStreamProfileService defaultStreamProfileService)
        {
            this.actionRuleNameBuilder = actionRuleNameBuilder;
            this.defaultStreamProfileService = defaultStreamProfileService;
        }

        /// <summary>
        /// Returns null when no rule carries the continuous name; otherwise condition descriptions
        /// are left null because continuous recording has no trigger.
        /// </summary>
        public async Task<ScheduledRecordConfiguration> ParseContinuousActionRuleAsync(string deviceSerialNumber, 
            IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules, uint videoSourceIndex, 
            bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var actionRuleName = actionRuleNameBuilder.GetContinuousActionRuleName(deviceSerialNumber, videoSourceIndex, 
                isMultiplePortDevice, isMultipleViewDevice);
            // The match is case-insensitive and keeps every rule with the name, so duplicates are
            // merged below, mostly by taking the first value found.
            var recordingActionRules = actionRules.Where(rule => actionRuleName.Equals(rule.Name, 
                StringComparison.OrdinalIgnoreCase)).ToList();

            if (recordingActionRules.Any())
            {
                var isEnabled = ParseActionRuleIsEnabled(recordingActionRules);
                var schedules = ParseActionRuleSchedules(recordingActionRules);
                var preRecordingTime = ParseActionRulePreBuffer(recordingActionRules);
                var postRecordingTime = ParseActionRulePostBuffer(recordingActionRules);
                var recordingLocation = ParseActionRuleStorageId(recordingActionRules);
                var recordingGroup = ParseRecordingGroup(recordingActionRules);
                var streamProfileName = await ParseActionRuleStreamProfileNameAsync(recordingActionRules,
                    isMultiplePortDevice, isMultipleViewDevice);

                return new ScheduledRecordConfiguration(RecordingType.Continuous, recordingLocation,
                    isEnabled, streamProfileName, schedules, preRecordingTime, postRecordingTime, null, recordingGroup);;
            }

            return null;
        }

        public async Task<ScheduledRecordConfiguration> ParseMotionActionRuleAsync(string serialNumber, 
            IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules, uint videoSourceIndex,
            bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            // Same lookup as the continuous path but with the motion rule name; the difference is
            // that trigger type and condition descriptions are also read.
            var actionRuleName = actionRuleNameBuilder.GetMotionActionRuleName(serialNumber, videoSourceIndex, 
                isMultiplePortDevice, isMultipleViewDevice);
            var recordingActionRules = actionRules.Where(rule => actionRuleName.Equals(rule.Name, 
                StringComparison.OrdinalIgnoreCase)).ToList();

            if (recordingActionRules.Any())
            {
                // Looks at conditions across all matched rules, whereas the descriptions stored on
                // the result come from the first matched rule alone.
                var recordingType = GetMotionRecordingType(recordingActionRules);
                var conditionDescriptions = recordingActionRules.First().ConditionDescriptions;
                var isEnabled = ParseActionRuleIsEnabled(recordingActionRules);
                var schedules = ParseActionRuleSchedules(recordingActionRules);
                var preRecordingTime = ParseActionRulePreBuffer(recordingActionRules);
                var postRecordingTime = ParseActionRulePostBuffer(recordingActionRules);
                var recordingLocation = ParseActionRuleStorageId(recordingActionRules);
                var recordingGroup = ParseRecordingGroup(recordingActionRules);
                var streamProfileName = await ParseActionRuleStreamProfileNameAsync(recordingActionRules,
                    isMultiplePortDevice, isMultipleViewDevice);

                return new ScheduledRecordConfiguration(recordingType, recordingLocation,
                    isEnabled, streamProfileName, schedules, preRecordingTime, postRecordingTime, conditionDescriptions, recordingGroup);
            }

            return null;
        }

        /// <summary>
        /// Wraps the single rule in an array so it goes through the same lookup order as the
        /// multi-rule path.
        /// </summary>
        public Task<string> ParseActionRuleStreamProfileNameAsync(Axis.Vapix.ActionRules.ActionRule actionRule,
            bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return ParseActionRuleStreamProfileNameAsync(new[] {actionRule}, isMultiplePortDevice, isMultipleViewDevice);
        }

        /// <summary>
        /// Storage ids are ranked by action type, not by rule order: limited-storage ids first,
        /// then unlimited ones, then a constant disk id for any recording-group action. With no
        /// such action the result is null.
        /// </summary>
        public string ParseActionRuleStorageId(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            return
                actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorage>()
                    .Select(action => action.StorageId)
                    .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageUnlimited>()
                        .Select(action => action.StorageId))
                    .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordWithRecordingGroup>()
                        .Select(action => "HDD_DISK"))
                    .FirstOrDefault();;
        }

        /// <summary>
        /// The checks run in a fixed priority order and the first hit wins. For example, rules
        /// holding both a VMD4 and a PIR condition give Vmd4. When nothing matches, the absence of
        /// a plain video-motion condition means CustomTrigger.
        /// </summary>
        public RecordingType GetMotionRecordingType(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            if (HasVideoMotionDetectionUniversalConditionDescription(recordingActionRules))
            {
                return RecordingType.VmdUniversal;
            }
            if (HasVideoMotionDetection4ConditionDescription(recordingActionRules))
            {
                return RecordingType.Vmd4;
            }
            if (HasVideoMotionDetection3ConditionDescription(recordingActionRules))
            {
                return RecordingType.Vmd3;
            }
            if (HasVideoMotionDetection2ConditionDescription(recordingActionRules))
            {
                return RecordingType.Vmd2;
            }
            if (HasPirConditionDescription(recordingActionRules))
            {
                return RecordingType.PirMotion;
            }
            
            return !HasVideoMotionConditionDescription(recordingActionRules) ? RecordingType.CustomTrigger : RecordingType.VideoMotion;
        }

        private static bool HasVideoMotionDetection2ConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetection2);
        }

        private static bool HasVideoMotionDetection3ConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetection3);
        }

        private static bool HasVideoMotionDetection4ConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetection4);
        }

        private static bool HasVideoMotionDetectionUniversalConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetectionUniversal);
        }

        private static bool HasPirConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsPirMotionDetection);
        }

        private static bool HasVideoMotionConditionDescription(IEnumerable<Axis.Vapix.ActionRules.ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotion);
        }

        private static IList<string> ParseActionRuleSchedules(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            // Takes only the first schedule id of each rule and skips rules without any. For
            // example, rules with ["A","B"] and ["C"] give ["A","C"].
            return actionRules.Where(actionRule => actionRule.ScheduleIds.Any()).Select(actionRule => actionRule.ScheduleIds.FirstOrDefault()).ToList();
        }

        private static bool ParseActionRuleIsEnabled(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            // The enabled flag of the first matched rule decides for all of them; an empty input
            // would give false, but both callers check for at least one rule first.
            return actionRules.Select(actionRule => actionRule.IsEnabled).FirstOrDefault();
        }

        private static RecordingGroupId? ParseRecordingGroup(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            // Reads the id from the first recording-group action only; if there is none, the id
            // passed to TryParse is the type's default.
            var id = actionRules.Select(actionRule => actionRule.Action).OfType<RecordWithRecordingGroup>()
                .Select(r => r.RecordingGroupId)
                .FirstOrDefault();
            // An id that cannot be parsed yields null rather than an error, so callers must accept
            // a missing group.
            if (RecordingGroupId.TryParse(id, out var rgid))
            {
                return rgid;
            }
            return null;
        }

        private static int ParseActionRulePreBuffer(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            // Materialised once because the sequence is walked twice, once per action type; a lazy
            // source would otherwise be re-run.
            actionRules = actionRules.ToList();
            // Only limited and unlimited storage actions carry a pre-buffer. Rules that have only
            // fixed or recording-group actions give 0.
            return actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorage>()
                .Select(action => action.PreBuffer)
                .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageUnlimited>()
                    .Select(action => action.PreBuffer))
                .FirstOrDefault();
        }

        private static int ParseActionRulePostBuffer(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            // Materialised for the same reason as the pre-buffer: two passes over the rules.
            actionRules = actionRules.ToList();
            // Mirrors the pre-buffer lookup and likewise gives 0 when neither storage action type
            // is present.
            return actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorage>()
                .Select(action => action.PostBuffer)
                .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageUnlimited>()
                    .Select(action => action.PostBuffer))
                .FirstOrDefault();
        }

        private async Task<string> ParseActionRuleStreamProfileNameAsync(IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules,
            bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            // Gathers stream option strings from three action types in type order, dropping null
            // strings and any without the case-sensitive text "streamprofile".
            var addRecordingActionProfileNames =
                actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorage>()
                    .Select(action => action.StreamOptions)
                    .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageUnlimited>()
                        .Select(action => action.StreamOptions))
                    .Concat(actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageFixed>()
                        .Select(action => action.StreamOptions))
                    .Where(options => options?.Contains("streamprofile") == true);

            // An options string can contain the text without an option that starts with
            // "streamprofile=", in which case the loop moves on to the next action.
            foreach (var addRecordingAction in addRecordingActionProfileNames)
            {
                var options = addRecordingAction.Split(new[] {"&"}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var option in options)
                {
                    if (option.StartsWith("streamprofile=", StringComparison.Ordinal))
                    {
                        // Keeps whatever follows the last '='. For example,
                        // "fps=15&streamprofile=Quality" splits into "fps=15" and
                        // "streamprofile=Quality" and returns "Quality".
                        return option.Split('=').Last();
                    }
                }
            }

            // Try to extract the stream profile from a RecordWithRecordGroup action
            var recordingGroupIds =
                actionRules.Select(actionRule => actionRule.Action).OfType<RecordWithRecordingGroup>()
                    .Select(action => action.RecordingGroupId);
            // The first id that parses ends the method, so later recording-group actions are never
            // consulted.
            foreach (var recordingGroupid in recordingGroupIds)
            {
                if (RecordingGroupId.TryParse(recordingGroupid, out var rgid))
                {
                    // Only High selects the default high profile; every other quality falls
                    // through to the default low profile for the same serial number and video
                    // source.
                    if (rgid.Quality == StreamProfileQuality.High)
                    {
                        return await defaultStreamProfileService.GetDefaultHighProfileNameAsync(rgid.SerialNumber, rgid.VideoSourceIndex,
                            isMultiplePortDevice, isMultipleViewDevice);

                    }

                    return await defaultStreamProfileService.GetDefaultLowProfileNameAsync(rgid.SerialNumber, rgid.VideoSourceIndex,
                        isMultiplePortDevice, isMultipleViewDevice);
                }

                // An unparseable id is logged and skipped rather than aborting the lookup.
                Axis.Core.Logging.Log.Warn($"Unable to parse recording group with id {recordingGroupid}.");
            }

            // Last resort when no profile option and no parseable group id were found: returns the
            // raw stream options of the first unlimited-storage action, or null when there is
            // none.
            return actionRules.Select(actionRule => actionRule.Action).OfType<RecordToLocalStorageUnlimited>()
                .Select(action => action.StreamOptions)
                .FirstOrDefault();
        }
    }
}
