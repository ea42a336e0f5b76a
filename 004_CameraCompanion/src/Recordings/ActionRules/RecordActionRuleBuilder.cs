/*
 * Builds and rewrites recording action rules for camera storage. CreateActionRule picks an action
 * from the device's supported templates and assembles storage-state conditions from the available
 * event topics. It puts any motion trigger in front of those conditions and names the rule through
 * the name builder. The update methods never modify a rule in place: they construct a new
 * ActionRule whose action carries a new stream profile or storage id, copying the remaining rule
 * fields. Instance members depend on the injected services, while the storage update path is
 * static and uses none of them.
 */
using Common.Settings;
using static System.FormattableString;

namespace CameraCompanion.Recordings.ActionRules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.ActionRules.Actions.V2;
    using Axis.Vapix.ActionRules.Events;
    using Cameras;
    using Media.StreamProfiles;
    using RecordingGroups;
    using static Axis.Vapix.ActionRules.TopicFilter;
    using Action = Axis.Vapix.ActionRules.Actions.Action;
    using RecordToLocalStorage = Axis.Vapix.ActionRules.Actions.V1.RecordToLocalStorage;

    internal class RecordActionRuleBuilder : IRecordActionRuleBuilder
    {
        /// <summary>
        /// Supplies both the action names and the rule names, chosen by recording type and device
        /// layout.
        /// </summary>
        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;

        /// <summary>
        /// Answers which storage events the camera's available topics support, which decides the
        /// storage conditions a new rule gets.
        /// </summary>
        private readonly IRuleConditionExistService ruleConditionExistService;

        /// <summary>
        /// Maps a stream profile name to the quality that is encoded into a rebuilt recording group
        /// id.
        /// </summary>
        private readonly IDefaultStreamProfileService defaultStreamProfileService;

        /// <summary>
        /// Its Value supplies the pre- and post-buffer lengths for non-continuous recordings when
        /// the caller passes none.
        /// </summary>
        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;  

        public RecordActionRuleBuilder(
            IRecordActionRuleNameBuilder actionRuleNameBuilder, 
            IRuleConditionExistService ruleConditionExistService,
            IDefaultStreamProfileService defaultStreamProfileService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting)
            {
                this.actionRuleNameBuilder = actionRuleNameBuilder;
                this.ruleConditionExistService = ruleConditionExistService;
                this.defaultStreamProfileService = defaultStreamProfileService;
                this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
        }

        /// <summary>
        /// The projection is lazy, so nothing is rebuilt until the result is enumerated. It yields
        /// null for each null rule and for each rule whose action isn't a local storage recording,
        /// recording group actions included, so callers must filter those out.
        /// </summary>
        public static IEnumerable<ActionRule> TryUpdateActionRulesWithStorage(
            IEnumerable<ActionRule> actionRules,
            string newStorageId)
        {
            return actionRules.Select(
                actionRule =>
                TryUpdateActionRuleWithStorage(
                    actionRule,
                    newStorageId));
        }

        /// <summary>
        /// Keeps the rule's current name, action name and enabled state and changes only the stream
        /// profile; the inner overload does the rebuild.
        /// </summary>
        public ActionRule UpdateActionRuleWithStreamProfile(
            VapixCamera camera,
            ActionRule actionRule,
            string newStreamProfileName)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(actionRule);
            Parameter.RequiresNotNullOrWhiteSpace(newStreamProfileName);

            return this.UpdateActionRuleWithStreamProfile(
                camera,
                actionRule,
                newStreamProfileName,
                actionRule.Name,
                actionRule.Action.Name,
                actionRule.IsEnabled);
        }

        /// <summary>
        /// Rebuilds the action for the new stream profile, keeping the buffers, the storage id and
        /// the running-as-long-as-active flag of storage actions. It then wraps the action in a new
        /// rule with the given name and enabled state, plus the old rule's failover action,
        /// timeout, start event, conditions and schedules. Returns null for a null rule, for an
        /// action of any other type, or for an unparsable recording group id.
        /// </summary>
        public ActionRule UpdateActionRuleWithStreamProfile(
            VapixCamera camera,
            ActionRule actionRule,
            string newStreamProfileName,
            string newActionRuleName,
            string newActionName,
            bool isEnabled)
        {
            if (actionRule == null)
            {
                return null;
            }

            Action newAction = null;
            
            // Stream options are rebuilt from the camera's serial number, source index and port
            // layout with the new profile name, not edited from the old string.
            if (actionRule.Action is RecordToLocalStorage recordToLocalStorage)
            {
                newAction = new RecordToLocalStorage(
                    newActionName,
                    BuildStreamOptions(
                        camera.Device.SerialNumber,
                        camera.VideoSourceIndex,
                        newStreamProfileName,
                        camera.IsMultiplePortDevice),
                    recordToLocalStorage.PreBuffer,
                    recordToLocalStorage.PostBuffer,
                    recordToLocalStorage.IsRunningAsLongAsActive,
                    recordToLocalStorage.StorageId);
            }

            if (actionRule.Action is RecordToLocalStorageUnlimited recordToLocalStorageUnlimited)
            {
                newAction = new RecordToLocalStorageUnlimited(
                    newActionName,
                    BuildStreamOptions(
                        camera.Device.SerialNumber,
                        camera.VideoSourceIndex,
                        newStreamProfileName,
                        camera.IsMultiplePortDevice),
                    recordToLocalStorageUnlimited.PreBuffer,
                    recordToLocalStorageUnlimited.PostBuffer,
                    recordToLocalStorageUnlimited.StorageId);
            }

            if (actionRule.Action is RecordWithRecordingGroup recordWithRecordingGroup)
            {
                // The old id is parsed only so that its recording mode can be carried over into
                // the new id.
                if(!RecordingGroupId.TryParse(recordWithRecordingGroup.RecordingGroupId, out var recordingGroupId))
                {
                    Log.Warn($"Failed to parse recording group id {recordWithRecordingGroup.RecordingGroupId}");
                    return null;
                }

                // For recording groups the profile isn't written into stream options; its quality
                // becomes part of the group id, together with the camera's serial number and video
                // source index.
                var streamProfileQuality = this.defaultStreamProfileService.GetStreamProfileQuality(newStreamProfileName);

                var parsedRecordingGroupId = RecordingGroupId.Create(
                    camera.Device.SerialNumber,
                    (uint)camera.VideoSourceIndex,
                    streamProfileQuality,
                    recordingGroupId.RecordingMode);

                newAction = new RecordWithRecordingGroup(newActionName, parsedRecordingGroupId);
            }

            // Still null when the rule's action is none of the three recording kinds handled
            // above.
            if (newAction == null)
            {
                return null;
            }

            return new ActionRule(
                newActionRuleName,
                isEnabled,
                newAction,
                actionRule.FailoverAction,
                actionRule.ActivationTimeout,
                actionRule.StartEventDescription,
                actionRule.ConditionDescriptions,
                actionRule.ScheduleIds);
        }

        /// <exception cref="T:VapixProtocolException">
        /// No appropriate storage events to trigger on.
        /// </exception>
        public ActionRule CreateActionRule(
            string serialNumber,
            int videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            IEnumerable<Topic> availableConditions,
            IReadOnlyCollection<string> supportedActionTemplates,
            RecordingType recordingType,
            string diskId,
            string streamProfileName,
            bool isEnabled,
            string scheduleId = null,
            string motionDetectionWindowId = null,
            IEnumerable<EventDescription> currentConditionDescriptions = null,
            RecordingGroupId? recordingGroupId = null,
            int? preBuffer = null,
            int? postBuffer = null)
        {
            // Only diskId and streamProfileName are checked here. The order below matters: a null
            // action returns before condition building can throw for missing storage events, and
            // the name lookup runs last and throws for a recording type that is neither continuous
            // nor motion or custom.
            Parameter.RequiresNotNull(diskId);
            Parameter.RequiresNotNull(streamProfileName);

            var action = CreateAction(serialNumber, 
                                      videoSourceIndex, 
                                      supportedActionTemplates, 
                                      recordingType, 
                                      diskId, 
                                      streamProfileName, 
                                      recordingGroupId, 
                                      preBuffer, 
                                      postBuffer,
                                      isMultiplePortDevice);

            // Null when no recording template fits, so the caller gets null rather than a rule
            // without an action.
            if (action == null)
            {
                return null;
            }

            IList<EventDescription> conditionDescriptions = GetConditionDescriptions(
                                                                serialNumber,
                                                                videoSourceIndex,
                                                                isMultiplePortDevice,
                                                                isMultipleViewDevice,
                                                                availableConditions,
                                                                recordingType,
                                                                diskId,
                                                                motionDetectionWindowId,
                                                                currentConditionDescriptions);

            string name = GetActionRuleName(serialNumber, videoSourceIndex, recordingType, isMultiplePortDevice, isMultipleViewDevice);

            // A rule without a schedule gets a null list rather than an empty one.
            IList<string> scheduleIds = null;
            
            if (scheduleId != null)
            {
                scheduleIds = new List<string> { scheduleId };
            }

            // New rules have no failover action, activation timeout or start event; they are
            // driven only by the condition list and the optional schedule.
            return new ActionRule(
                name,
                isEnabled,
                action,
                null,
                null,
                null,
                conditionDescriptions,
                scheduleIds);
        }

        private Action CreateAction(
            string serialNumber,
            int videoSourceIndex,
            IReadOnlyCollection<string> supportedActionTemplates,
            RecordingType recordingType,
            string diskId,
            string streamProfileName,
            RecordingGroupId? recordingGroupId,
            int? preBuffer,
            int? postBuffer,
            bool isMultiplePortDevice)
        {
            // A recording group id takes priority: buffers, disk and stream profile are then
            // ignored and the action only references the group. The device must still list the
            // recording group template.
            if (recordingGroupId != null)
            {
                Parameter.Requires(
                    supportedActionTemplates.Contains(RecordWithRecordingGroup.TemplateId),
                    "Action templates must contain recording groups template.");
                
                return new RecordWithRecordingGroup(
                    this.actionRuleNameBuilder.GetActionName(recordingType),
                    recordingGroupId);
            }
            
            // Continuous recording defaults to no buffering, and any other type takes the
            // configured motion buffers. Explicit values, including 0, are kept.
            if (preBuffer == null)
            {
                preBuffer = recordingType == RecordingType.Continuous
                    ? 0
                    : this.defaultMotionBuffersSetting.Value.PreBuffer;
            }
            
            if (postBuffer == null)
            {
                postBuffer = recordingType == RecordingType.Continuous
                    ? 0
                    : this.defaultMotionBuffersSetting.Value.PostBuffer;
            }
            
            // RecordToLocalStorage is preferred over the unlimited variant when both templates are
            // supported, and it is created to keep recording as long as the trigger stays active.
            if (supportedActionTemplates.Contains(RecordToLocalStorage.TemplateId))
            { 
                return new RecordToLocalStorage(
                    this.actionRuleNameBuilder.GetActionName(recordingType),
                    BuildStreamOptions(serialNumber, videoSourceIndex, streamProfileName, isMultiplePortDevice),
                    preBuffer.Value,
                    postBuffer.Value,
                    true,
                    diskId);
            }
            
            if (supportedActionTemplates.Contains(RecordToLocalStorageUnlimited.TemplateId))
            {
                return new RecordToLocalStorageUnlimited(
                    this.actionRuleNameBuilder.GetActionName(recordingType),
                    BuildStreamOptions(serialNumber, videoSourceIndex, streamProfileName, isMultiplePortDevice),
                    preBuffer.Value,
                    postBuffer.Value,
                    diskId);
            }
            
            // Neither storage template is available, so no action is built and CreateActionRule
            // returns null.
            Log.Error($"No supported templates for new Action");
            return null;
        }

        /// <exception cref="T:VapixProtocolException">
        /// No appropriate storage events to trigger on.
        /// </exception>
        private IList<EventDescription> GetConditionDescriptions(
            string serialNumber,
            int videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            IEnumerable<Topic> availableConditions,
            RecordingType recordingType,
            string diskId,
            string motionDetectionWindowId,
            IEnumerable<EventDescription> currentConditionDescriptions)
        {
            // Storage conditions are built first and can throw when no storage event is supported,
            // even for a custom trigger whose conditions get replaced below.
            var conditions = this.CreateStorageConditions(diskId, availableConditions);
            
            // Motion triggers go to index 0, ahead of the storage conditions. Continuous
            // recording, and any type not listed here, keeps only the storage conditions.
            switch (recordingType)
            {
                case RecordingType.PirMotion:
                    conditions.Insert(0, RuleConditionApi.PirMotionDetectionEvent());
                    break;
                case RecordingType.VideoMotion:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetectionEvent(motionDetectionWindowId));
                    break;
                case RecordingType.Vmd2:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetection2Event());
                    break;
                case RecordingType.Vmd3:
                    // The source index is used only for multi-port devices that aren't multi-view;
                    // otherwise 0 is passed. For example, a multi-port camera on source 2 yields
                    // camera number 3 in the topic, after the +1 in RuleConditionApi.
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetection3Event(isMultiplePortDevice && !isMultipleViewDevice ? videoSourceIndex : 0));
                    break;
                case RecordingType.Vmd4:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetection4Event(isMultiplePortDevice && !isMultipleViewDevice ? videoSourceIndex : 0));
                    break;
                case RecordingType.VmdUniversal:
                    conditions.Insert(0, RuleConditionApi.VideoMotionDetectionUniversalEvent(serialNumber, isMultiplePortDevice && !isMultipleViewDevice ? videoSourceIndex : 0));
                    break;
                // A custom trigger reuses the caller's existing conditions wholesale and drops the
                // storage conditions; when none are given it falls back to the storage conditions.
                case RecordingType.CustomTrigger:
                    if (currentConditionDescriptions != null && currentConditionDescriptions.Any())
                    {
                        conditions = currentConditionDescriptions.ToList();
                    }

                    break;
            }

            return conditions;
        }

        private string GetActionRuleName(
            string serialNumber,
            int videoSourceIndex,
            RecordingType recordingType,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            // Continuous recordings and motion or custom recordings get differently built rule
            // names; any other recording type is rejected with InvalidEnumArgumentException.
            if (recordingType == RecordingType.Continuous)
            {
                return this.actionRuleNameBuilder.GetContinuousActionRuleName(serialNumber, (uint)videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            }

            if (recordingType.IsMotionOrCustomType())
            {
                return this.actionRuleNameBuilder.GetMotionActionRuleName(serialNumber, (uint)videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            }

            throw new InvalidEnumArgumentException(nameof(recordingType), (int)recordingType, typeof(RecordingType));
        }


        private IList<EventDescription> CreateStorageConditions(string diskId, IEnumerable<Topic> availableConditions)
        {
            // When the disruption event exists, or any topic tree contains universal motion
            // detection, a single disruption condition with state 0 replaces the separate
            // available, locked and full checks.
            if (this.ruleConditionExistService.SupportsStorageDisruptionEvent(availableConditions) ||
                availableConditions.Any(IsSupportingVmdUniversal))
            {
                return new List<EventDescription> { RuleConditionApi.StorageDisruptionEvent(diskId, false) };
            }

            // Otherwise the rule requires the disk to be available, not locked and not full, for
            // each of those events that is supported. If none is supported, VapixProtocolException
            // is thrown.
            var supportedStorageRules = new List<EventDescription>();

            if (this.ruleConditionExistService.SupportsStorageAvailableEvent(availableConditions))
            {
                supportedStorageRules.Add(RuleConditionApi.StorageAvailableEvent(diskId, true));
            }    

            if (this.ruleConditionExistService.SupportsStorageLockedEvent(availableConditions))
            {
                supportedStorageRules.Add(RuleConditionApi.StorageLockedEvent(diskId, false));
            } 

            if (this.ruleConditionExistService.SupportsStorageFullEvent(availableConditions))
            {
                supportedStorageRules.Add(RuleConditionApi.StorageFullEvent(diskId, false));
            }
            
            if (!supportedStorageRules.Any())
            {
                throw new VapixProtocolException("No appropriate storage events to trigger on.");
            }

            return supportedStorageRules;
        }

        /// <summary>
        /// Searches the topic tree depth-first with a case-sensitive ordinal comparison and returns
        /// true at the first node named UniversalMotionDetection, at any depth.
        /// </summary>
        private static bool IsSupportingVmdUniversal(Topic topic)
        {
            if (topic.Name.Equals("UniversalMotionDetection", StringComparison.Ordinal))
            {
                return true;
            }
                
            return topic.Subtopics.Any(IsSupportingVmdUniversal);
        }

        /// <summary>
        /// Produces the query-style options string. For example, serial ABC123, profile Quality and
        /// source 1 on a multi-port device give
        /// device=ABC123&amp;streamprofile=Quality&amp;camera=2. The camera parameter is one-based
        /// and is left out on single-port devices.
        /// </summary>
        private static string BuildStreamOptions(string serialNumber, int videoSourceIndex, string streamProfileName, bool isMultiplePort)
        {
            var builder = new StringBuilder();

            builder.Append("device=" + serialNumber);

            builder.Append('&'.ToString(CultureInfo.InvariantCulture));

            builder.Append("streamprofile=" + streamProfileName);

            if (isMultiplePort)
            {
                // Add camera param to URL
                builder.Append('&'.ToString(CultureInfo.InvariantCulture));
                builder.Append("camera=");
                builder.Append(videoSourceIndex + 1);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Swaps only the storage id, copying the action's name, stream options and buffers and
        /// every rule field unchanged. Returns null for a null rule or for any action that isn't
        /// one of the two local storage kinds.
        /// </summary>
        private static ActionRule TryUpdateActionRuleWithStorage(
            ActionRule actionRule,
            string newStorageId)
        {
            if (actionRule == null)
            {
                return null;
            }

            Action newAction = null;

            if (actionRule.Action is RecordToLocalStorage recordToLocalStorage)
            {
                newAction =
                    new RecordToLocalStorage(
                        recordToLocalStorage.Name,
                        recordToLocalStorage.StreamOptions,
                        recordToLocalStorage.PreBuffer,
                        recordToLocalStorage.PostBuffer,
                        recordToLocalStorage.IsRunningAsLongAsActive,
                        newStorageId);
            }

            if (actionRule.Action is RecordToLocalStorageUnlimited recordToLocalStorageUnlimited)
            {
                newAction =
                    new RecordToLocalStorageUnlimited(
                        recordToLocalStorageUnlimited.Name,
                        recordToLocalStorageUnlimited.StreamOptions,
                        recordToLocalStorageUnlimited.PreBuffer,
                        recordToLocalStorageUnlimited.PostBuffer,
                        newStorageId);
            }

            if (newAction == null)
            {
                return null;
            }

            return new ActionRule(
                actionRule.Name,
                actionRule.IsEnabled,
                newAction,
                actionRule.FailoverAction,
                actionRule.ActivationTimeout,
                actionRule.StartEventDescription,
                actionRule.ConditionDescriptions,
                actionRule.ScheduleIds);
        }
    }
} 
