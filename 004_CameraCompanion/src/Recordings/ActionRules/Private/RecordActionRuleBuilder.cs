/*
 * Assembles a camera action rule that records a stream profile to a given disk. CreateActionRule
 * picks the first supported record action template and builds storage conditions from the device's
 * available event topics. It then puts the trigger condition for the recording type in front and
 * adds an optional schedule. The rule name comes from the name builder and depends on whether
 * recording is continuous or motion/custom. A missing record template, no storage events or
 * another recording type ends in an exception rather than a partial rule.
 */
using CameraCompanion.Cameras;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Actions;
using Axis.Vapix.ActionRules.Actions.V1;
using Axis.Vapix.ActionRules.Actions.V2;
using Axis.Vapix.ActionRules.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class RecordActionRuleBuilder : IRecordActionRuleBuilder
    {
        private const char EqualSign = '=';

        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
        private readonly IRuleConditionExistService ruleConditionExistService;

        public RecordActionRuleBuilder(IRecordActionRuleNameBuilder actionRuleNameBuilder, IRuleConditionExistService ruleConditionExistService)
        {
            this.actionRuleNameBuilder = actionRuleNameBuilder;
            this.ruleConditionExistService = ruleConditionExistService;
        }

        /// <summary>
        /// Only diskId, streamProfileName and the buffer lengths are validated; device,
        /// availableConditions and supportedActionTemplates are used without null checks.
        /// </summary>
        public ActionRule CreateActionRule(VapixCamera device, IEnumerable<Topic> availableConditions, IEnumerable<string> supportedActionTemplates,
            RecordingType recordingType, string diskId, string streamProfileName, bool isEnabled, int preBuffer = 0, int postBuffer = 0,
            string scheduleId = null, string motionDetectionWindowId = null, IEnumerable<EventDescription> currentConditionDescriptions = null)
        {
	        Parameter.RequiresNotNull(diskId);
			Parameter.RequiresNotNull(streamProfileName);
            Parameter.Requires(preBuffer >= 0, "preBuffer must not be a negative number");
            Parameter.Requires(postBuffer >= 0, "postBuffer must not be a negative number");

            Action recordAction;

            // The limited template wins when both are offered; its extra true argument has no
            // counterpart in the unlimited variant.
            if (supportedActionTemplates.Contains(RecordToLocalStorage.TemplateId))
            {
                recordAction = new RecordToLocalStorage(
                     actionRuleNameBuilder.GetActionName(recordingType),
                    BuildStreamOptions(device, streamProfileName),
                    preBuffer,
                    postBuffer,
                    true,
                    diskId);
            }
            else if (supportedActionTemplates.Contains(RecordToLocalStorageUnlimited.TemplateId))
            {
                recordAction = new RecordToLocalStorageUnlimited(
                     actionRuleNameBuilder.GetActionName(recordingType),
                    BuildStreamOptions(device, streamProfileName),
                    preBuffer,
                    postBuffer,
                    diskId);
            }
            else
            {
                // With neither template, the device offers no way to record, so no rule is built.
                throw new VapixException("Device does not support record actions");
            }

            // Storage conditions come first. The switch below inserts the motion trigger at index
            // 0 so it leads the list. Continuous recording adds nothing and triggers on storage
            // alone.
            var conditions = CreateStorageConditions(diskId, availableConditions);
            switch (recordingType)
            {
                case RecordingType.VideoMotion:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetectionEvent(motionDetectionWindowId));
                    break;
                case RecordingType.PirMotion:
                    conditions.Insert(0, RuleConditionApi.PirMotionDetectionEvent());
                    break;
                case RecordingType.Vmd2:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetection2Event());
                    break;
                case RecordingType.Vmd3:
                    // Select the camera video source for multi video channel
                    var cameraSourceIndex = device.IsMultiplePortButNotMultipleView ? device.VideoSourceIndex : 0;
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetection3Event(cameraSourceIndex));
                    break;
                case RecordingType.CustomTrigger:
                    // Without existing descriptions, a custom trigger rule keeps only the storage
                    // conditions.
                    if (currentConditionDescriptions != null)
                    {
                        // Replace the current EventDescriptions to keep the ObbeVia rule setup intact.
                        conditions = currentConditionDescriptions.ToList();
                    }

                    break;
            }

            var actionRuleName = GetActionRuleName(device, recordingType);

            // A null scheduleId leaves the rule unscheduled by passing null instead of an empty
            // list.
            List<string> scheduleIds = null;
            if (scheduleId != null)
            {
                scheduleIds = new List<string> { scheduleId };
            }
            return new ActionRule(actionRuleName, isEnabled, recordAction, null, null, null, conditions, scheduleIds);
        }

        private string GetActionRuleName(VapixCamera device, RecordingType recordingType)
        {
            if (recordingType == RecordingType.Continuous)
            {
                return actionRuleNameBuilder.GetContinuousActionRuleName(device);
            }
            // Motion and custom types share one rule name.
            if (recordingType.IsMotionOrCustomType())
            {
                return actionRuleNameBuilder.GetMotionActionRuleName(device);
            }

            // Any other type is rejected here, after the action and conditions were already built.
            throw new InvalidEnumArgumentException(nameof(recordingType), (int)recordingType, typeof(RecordingType));
        }

        private IList<EventDescription> CreateStorageConditions(string diskId, IEnumerable<Topic> availableConditions)
        {
            // A single storage disruption event, when supported, replaces the separate available,
            // locked and full checks.
            if (ruleConditionExistService.SupportsStorageDisruptionEvent(availableConditions))
            {
                return new List<EventDescription> { RuleConditionApi.StorageDisruptionEvent(diskId, false) };
            }
            var conditions = new List<EventDescription>();
            if (ruleConditionExistService.SupportsStorageAvailableEvent(availableConditions))
            {
                conditions.Add(RuleConditionApi.StorageAvailableEvent(diskId, true));
            }
            if (ruleConditionExistService.SupportsStorageLockedEvent(availableConditions))
            {
                conditions.Add(RuleConditionApi.StorageLockedEvent(diskId, false));
            }
            if (ruleConditionExistService.SupportsStorageFullEvent(availableConditions))
            {
                conditions.Add(RuleConditionApi.StorageFullEvent(diskId, false));
            }

            // If the device offers none of the storage topics, this throws instead of returning an
            // empty list.
            if (!conditions.Any())
            {
                throw new VapixProtocolException("No appropriate storage events to trigger on.");
            }

            return conditions;
        }

        /// <summary>
        /// Builds the stream option string. Example: profile "Quality" on a multi-port device with
        /// VideoSourceIndex 1 gives "streamprofile=Quality&amp;camera=2", since the camera value is
        /// the zero-based index plus one. Single-port devices get only the profile part.
        /// </summary>
        private static string BuildStreamOptions(VapixCamera device, string streamProfileName)
        {
            string streamOptions = "streamprofile=" + streamProfileName;
            if (device.IsMultiplePortDevice)
            {
                streamOptions += "&";
                streamOptions += "camera=";
                streamOptions += device.VideoSourceIndex + 1;
            }
            return streamOptions;
        }
    }
}
