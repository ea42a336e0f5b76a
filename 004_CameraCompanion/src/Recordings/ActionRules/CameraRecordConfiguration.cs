/*
 * Holds one camera's recording setup as a set of values fixed at construction: recording type,
 * stream profile, storage, schedules, motion window, pre and post buffers, event conditions,
 * enabled action rule names and an optional recording group id. Nothing is computed here, and
 * callers only read the get-only properties.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Axis.Core.Contracts;
    using Axis.Vapix.ActionRules;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;
    using CameraCompanion.Recordings.RecordingGroups;
    using CameraCompanion.Recordings.Schedules;

    public class CameraRecordConfiguration
    {
        /// <summary>
        /// Only profile is checked for null, and only the two buffers are range-checked (zero or
        /// more). The serial number, storage id and motion window are stored as given, null
        /// included.
        /// </summary>
        public CameraRecordConfiguration(
            string onDeviceSerialNumber,
            RecordingType type,
            StreamProfile profile,
            string storageId,
            bool isEnabled,
            IList<WeeklySchedule> schedules,
            MotionDetectionWindow motionDetectionWindow,
            IList<string> activeScheduleIds = null,
            int preBuffer = 0,
            int postBuffer = 0,
            IEnumerable<EventDescription> conditionDescriptions = null,
            IEnumerable<string> enabledActionRuleNames = null,
            RecordingGroupId? recordingGroupId = null)
        {
            Parameter.RequiresNotNull(profile);
            Parameter.Requires(preBuffer >= 0);
            Parameter.Requires(postBuffer >= 0);

            this.OnDeviceSerialNumber = onDeviceSerialNumber;
            this.RecordingType = type;
            this.StreamProfile = profile;
            this.StorageId = storageId;
            // A null schedule list leaves Schedules null rather than empty. ReadOnlyCollection
            // wraps the caller's list instead of copying it, so later changes to that list show
            // through.
            if (schedules != null)
            {
                this.Schedules = new ReadOnlyCollection<WeeklySchedule>(schedules);
            }

            // Same rule as Schedules: null stays null, and anything else becomes a read-only
            // wrapper over the caller's list.
            if (activeScheduleIds != null)
            {
                this.ActiveScheduleIds = new ReadOnlyCollection<string>(activeScheduleIds);
            }

            this.IsEnabled = isEnabled;
            this.MotionDetectionWindow = motionDetectionWindow;
            // EnabledActionRuleNames here and ConditionDescriptions below are stored exactly as
            // passed, with no read-only wrapper, and stay null when omitted.
            this.EnabledActionRuleNames = enabledActionRuleNames;
            this.RecordingGroupId = recordingGroupId;
            this.PreBuffer = preBuffer;
            this.PostBuffer = postBuffer;
            this.ConditionDescriptions = conditionDescriptions;
        }

        public string OnDeviceSerialNumber { get; }

        public RecordingType RecordingType { get; }

        public StreamProfile StreamProfile { get; }

        public ReadOnlyCollection<WeeklySchedule> Schedules { get; }

        public ReadOnlyCollection<string> ActiveScheduleIds { get; }

        public bool IsEnabled { get; }

        public int PreBuffer { get; }

        public int PostBuffer { get; }

        public IEnumerable<EventDescription> ConditionDescriptions { get; }

        public string StorageId { get; }

        public MotionDetectionWindow MotionDetectionWindow { get; }

        public IEnumerable<string> EnabledActionRuleNames { get; }

        public RecordingGroupId? RecordingGroupId { get; }
    }
}
