namespace CameraCompanion.Recordings.Schedules
{
    using System.Collections.Generic;
    using System.Linq;

    using Axis.Vapix.ActionRules;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.RecordingGroups;

    /// <summary>
    /// A recording configuration as it stands in the device's action rules: the stream profile is
    /// named only, and the schedules are given by their device ids.
    /// </summary>
    public class ScheduledRecordConfiguration
    {
        public ScheduledRecordConfiguration(
            RecordingType recordingType,
            string storageId,
            bool isEnabled,
            string streamProfileName,
            IEnumerable<string> activeScheduleIds,
            int preBuffer,
            int postBuffer,
            IEnumerable<EventDescription> conditionDescriptions = null,
            RecordingGroupId? recordingGroupId = null)
        {
            RecordingType = recordingType;
            StorageId = storageId;
            IsEnabled = isEnabled;
            StreamProfileName = streamProfileName;
            ActiveScheduleIds = activeScheduleIds?.ToList();
            PreBuffer = preBuffer;
            PostBuffer = postBuffer;
            ConditionDescriptions = conditionDescriptions;
            RecordingGroupId = recordingGroupId;
        }

        public RecordingType RecordingType { get; }

        public string StorageId { get; }

        public bool IsEnabled { get; }

        public string StreamProfileName { get; }

        public List<string> ActiveScheduleIds { get; }

        public int PreBuffer { get; }

        public int PostBuffer { get; }

        public IEnumerable<EventDescription> ConditionDescriptions { get; }

        public RecordingGroupId? RecordingGroupId { get; }

        public ScheduledRecordConfiguration With(string storageId) => new ScheduledRecordConfiguration(RecordingType, storageId, IsEnabled, StreamProfileName, ActiveScheduleIds, PreBuffer, PostBuffer, ConditionDescriptions, RecordingGroupId);
    }
}
