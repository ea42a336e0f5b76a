/*
 * Selects a camera's action rules from a fetched list in two ways. Exact matching compares each
 * rule name ordinally with names that the record name builder produces from a serial number, a
 * video source index and two device flags; the overloads taking an index and the predicate
 * factories use it. Substring matching checks whether a rule name contains one of the configured
 * name settings. It switches to the form "setting_serial" as soon as any rule in the list ends in
 * an underscore-separated valid serial number. Every filter returns a new list and leaves the
 * input sequence untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Devices;
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Extensions;
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ActionRuleFilterer : IActionRuleFilterer
    {
        /// <summary>
        /// These four setting values are matched as substrings, not as whole names: FilterOnNames
        /// keeps any rule whose name contains one of them.
        /// </summary>
        private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;
        private readonly IContinuousActionRuleNameSetting continuousActionRuleNameSetting;
        private readonly ILowActionRuleNameSetting lowActionRuleNameSetting;
        private readonly ILedActionRuleNameSetting ledActionRuleNameSetting;
        /// <summary>
        /// Builds full, exact rule names; its third and fourth arguments are the multiple-port and
        /// multiple-view flags, in the same order IsRecordingRule passes them.
        /// </summary>
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;

        public ActionRuleFilterer(
            IMotionActionRuleNameSetting motionActionRuleNameSetting,
            IContinuousActionRuleNameSetting continuousActionRuleNameSetting,
            ILowActionRuleNameSetting lowActionRuleNameSetting,
            ILedActionRuleNameSetting ledActionRuleNameSetting,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder)
        {
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
            this.continuousActionRuleNameSetting = continuousActionRuleNameSetting;
            this.lowActionRuleNameSetting = lowActionRuleNameSetting;
            this.ledActionRuleNameSetting = ledActionRuleNameSetting;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
        }

        /// <summary>
        /// Returns the rules whose name equals, ordinally, one of the low, motion or continuous
        /// names built for this serial number and source, always with the multiple-view flag false.
        /// </summary>
        public IReadOnlyList<ActionRule> FilterOnRecordingActionRules(
            string serialNumber,
            uint videoSourceIndex,
            IEnumerable<ActionRule> actionRules)
        {
            IList<string> names = new List<string>();
            // For index 0 the names built with the multiple-port flag false are added as well, so
            // source 0 matches six names (three single-port, three multiple-port) while any other
            // index matches only the three multiple-port names.
            if (videoSourceIndex == 0)
            {
                names.Add(recordActionRuleNameBuilder.GetLowActionRuleName(
                    serialNumber, 
                    videoSourceIndex, 
                    false, 
                    false));
                names.Add(recordActionRuleNameBuilder.GetMotionActionRuleName(
                    serialNumber, 
                    videoSourceIndex, 
                    false, 
                    false));
                names.Add(recordActionRuleNameBuilder.GetContinuousActionRuleName(
                    serialNumber, 
                    videoSourceIndex, 
                    false, 
                    false));
            }
            names.Add(recordActionRuleNameBuilder.GetLowActionRuleName(
                serialNumber, 
                videoSourceIndex, 
                true, 
                false));
            names.Add(recordActionRuleNameBuilder.GetMotionActionRuleName(
                serialNumber, 
                videoSourceIndex, 
                true, 
                false));
            names.Add(recordActionRuleNameBuilder.GetContinuousActionRuleName(
                serialNumber, 
                videoSourceIndex, 
                true, 
                false));
            return FilterOnExactName(actionRules, names);
        }

        public IReadOnlyList<ActionRule> FilterOnContinuousActionRules(
            string serialNumber,
            IEnumerable<ActionRule> actionRules)
        {
            return FilterOnNames(
                serialNumber,
                actionRules,
                new [] 
                {
                    continuousActionRuleNameSetting.Value
                });
        }

        public IReadOnlyList<ActionRule> FilterOnMotionActionRules(
            string serialNumber, 
            IEnumerable<ActionRule> actionRules)
        {
            return FilterOnNames(
                serialNumber,
                actionRules,
                new [] 
                {
                    motionActionRuleNameSetting.Value
                });
        }

        public IReadOnlyList<ActionRule> FilterOnLowActionRules(
            string serialNumber,
            IEnumerable<ActionRule> actionRules)
        {
            return FilterOnNames(
                serialNumber,
                actionRules,
                new [] 
                {
                    lowActionRuleNameSetting.Value
                });
        }

        /// <summary>
        /// Follows the same index-0 rule as the recording overload above, but for the low name
        /// only: index 0 matches two names, any other index matches one.
        /// </summary>
        public IReadOnlyList<ActionRule> FilterOnLowActionRules(
            string serialNumber,
            uint videoSourceIndex,
            IEnumerable<ActionRule> actionRules)
        {
            IList<string> names = new List<string>();
            if (videoSourceIndex == 0)
            {
                names.Add(recordActionRuleNameBuilder.GetLowActionRuleName(
                    serialNumber, 
                    videoSourceIndex, 
                    false, 
                    false));
            }
            names.Add(recordActionRuleNameBuilder.GetLowActionRuleName(
                serialNumber, 
                videoSourceIndex, 
                true, 
                false));
            return FilterOnExactName(actionRules, names);
        }

        /// <summary>
        /// This is the widest substring filter, covering the continuous, motion, low and LED
        /// settings.
        /// </summary>
        public IReadOnlyList<ActionRule> FilterOnAccActionRules(string serialNumber, IEnumerable<ActionRule> actionRules)
        {
            string[] names = { 
                continuousActionRuleNameSetting.Value, 
                motionActionRuleNameSetting.Value, 
                lowActionRuleNameSetting.Value, 
                ledActionRuleNameSetting.Value 
            };
            return FilterOnNames(serialNumber, actionRules, names);
        }

        /// <summary>
        /// Filters by substring on the three recording settings, so LED rules are left out, unlike
        /// FilterOnAccActionRules.
        /// </summary>
        public IReadOnlyList<ActionRule> FilterOnRecordingActionRules(string serialNumber, IEnumerable<ActionRule> actionRules)
        {
            string[] names = { 
                continuousActionRuleNameSetting.Value, 
                motionActionRuleNameSetting.Value, 
                lowActionRuleNameSetting.Value 
            };
            return FilterOnNames(serialNumber, actionRules, names);
        }

        public IReadOnlyList<ActionRule> FilterOnLedActionRules(string serialNumber, IEnumerable<ActionRule> actionRules)
        {
            return FilterOnNames(
                serialNumber,
                actionRules,
                new[]
                {
                    ledActionRuleNameSetting.Value
                });
        }

        /// <summary>
        /// Builds the three exact names once, here, and returns a predicate that is true when a
        /// rule's name equals any of them; RecordActionRuleService applies it to both camera and
        /// NVR rule caches.
        /// </summary>
        public Func<ActionRule, bool> IsRecordingRule(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var isLow = IsLow(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            var isMotion = IsMotion(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            var isContinuous = IsContinuous(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);

            return a => isLow(a) || isMotion(a) || isContinuous(a);
        }

        public Func<ActionRule, bool> IsContinuous(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var name = recordActionRuleNameBuilder.GetContinuousActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            // Uses ordinal, case-sensitive whole-name equality, so a rule name that merely
            // contains the built name does not match, unlike in FilterOnNames.
            return actionRule => actionRule.Name.Equals(name, StringComparison.Ordinal);
        }

        public Func<ActionRule, bool> IsMotion(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var name = recordActionRuleNameBuilder.GetMotionActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            return actionRule => actionRule.Name.Equals(name, StringComparison.Ordinal);
        }

        public Func<ActionRule, bool> IsLow(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var name = recordActionRuleNameBuilder.GetLowActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            return actionRule => actionRule.Name.Equals(name, StringComparison.Ordinal);
        }

        /// <summary>
        /// actionRules is enumerated twice, once by the tunnel check and once by the filter, so it
        /// must be a sequence that can be read more than once. Matching uses string.Contains, so a
        /// setting value that is only part of a longer rule name still matches.
        /// </summary>
        private static IReadOnlyList<ActionRule> FilterOnNames(
            string serialNumber,
            IEnumerable<ActionRule> actionRules,
            IEnumerable<string> cameraActionRuleNames)
        {
            // One tunnelled rule anywhere in the list switches every comparison to the
            // serial-suffixed form, so plain rule names in the same list then match only if they
            // also contain that suffix.
            if (HasAnyTunnelCameraActionRule(actionRules))
            {
                Log.Debug($"Filtering tunnel action rules for {serialNumber}");
                return FilteredTunnelActionRules(serialNumber, actionRules, cameraActionRuleNames);
            }

            Log.Debug($"Filtering action rules for {serialNumber}");
            return actionRules
                .Where(rule => cameraActionRuleNames
                    .Any(actionRuleName => rule.Name.Contains(actionRuleName)))
                .ToList()
                .AsReadOnly();
        }

        private static ReadOnlyCollection<ActionRule> FilteredTunnelActionRules(
            string serialNumber,
            IEnumerable<ActionRule> actionRules,
            IEnumerable<string> cameraActionRuleNames)
        {
            // Example: setting value "Motion" and serial "S1" give "Motion_S1", which matches a
            // rule named "Rec_Motion_S1" but not one named "Rec_Motion_S2".
            var tunnelActionRuleNames = cameraActionRuleNames.Select(name => BuildActionRuleTunnelName(name,serialNumber));

            return actionRules
                .Where(rule => tunnelActionRuleNames
                    .Any(actionRuleName => rule.Name.Contains(actionRuleName)))
                .ToList()
                .AsReadOnly();
        }

        private static string BuildActionRuleTunnelName(string actionRuleName, string serialNumber)
        {
            return actionRuleName + "_" + serialNumber;
        }

        /// <summary>
        /// A name counts as tunnelled when splitting it on '_' gives at least three parts and the
        /// last part passes DeviceSerialNumber.IsValidSerialNumber.
        /// </summary>
        private static bool IsTunneledActionRule(ActionRule actionRule)
        {
            var splitName = actionRule.Name.Split(new[] { '_' });

            // Example: "A_B" gives two parts and is rejected here without checking a serial;
            // "A_B_C" gives three, and its last part "C" is checked.
            if (splitName.Length <= 2)
            {
                return false;
            }
            var serialNumber = splitName.Last();
            return DeviceSerialNumber.IsValidSerialNumber(serialNumber);
        }

        private static bool HasAnyTunnelCameraActionRule(IEnumerable<ActionRule> actionRules)
        {
            return actionRules.Any(IsTunneledActionRule);
        }

        /// <summary>
        /// Compares whole names through object.Equals, which compares strings by value and is true
        /// for two nulls. The List is returned directly as IReadOnlyList rather than wrapped like
        /// the substring results.
        /// </summary>
        private static IReadOnlyList<ActionRule> FilterOnExactName(
            IEnumerable<ActionRule> actionRules, 
            IEnumerable<string> actionRuleNames)
        {
            return actionRules
                .Where(
                    rule => 
                        actionRuleNames.Any(
                            actionRuleName => object.Equals(rule.Name, actionRuleName)))
                .ToList();
        }
    }
}
