/*
 * Declares filters that keep action rules of one kind (recording, ACC, LED, motion, continuous,
 * low) for a device serial. Each filter takes any sequence of rules and returns a read-only list;
 * the low and recording filters also have overloads that take a video source index. The Is...
 * methods take the serial, a video source index and multi-port and multi-view flags, and return a
 * predicate over a single rule.
 */
using System;
using System.Collections.Generic;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IActionRuleFilterer
    {
        IReadOnlyList<ActionRule> FilterOnRecordingActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnAccActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnLedActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnMotionActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnContinuousActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnLowActionRules(string serialNumber, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnLowActionRules(string serialNumber, uint videoSourceIndex, IEnumerable<ActionRule> actionRules);

        IReadOnlyList<ActionRule> FilterOnRecordingActionRules(string serialNumber, uint videoSourceIndex, IEnumerable<ActionRule> actionRules);

        /// <summary>
        /// Returns a Func rather than a list, so one configured test can be reused, e.g.
        /// rules.Where(IsRecordingRule(serial, 0, false, false)).
        /// </summary>
        Func<ActionRule, bool> IsRecordingRule(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        Func<ActionRule, bool> IsContinuous(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        Func<ActionRule, bool> IsMotion(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        Func<ActionRule, bool> IsLow(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);
    }
}
