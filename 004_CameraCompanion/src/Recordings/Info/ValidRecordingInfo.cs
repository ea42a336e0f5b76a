/*
 * A recording setup RecordingInfoService accepted: beside the base data it adds the recording type
 * and an optional recording group id. The stream profile is always non-null on instances the
 * service builds.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.Recordings.Schedules;
using Axis.Vapix.ActionRules;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Info
{
    public class ValidRecordingInfo : RecordingInfoBase
    {
        internal ValidRecordingInfo(
            CameraId cameraId,
            StreamProfile streamProfile,
            IReadOnlyList<ActionRule> actionRules,
            IReadOnlyList<WeeklySchedule> weeklySchedules,
            RecordingInfoType recordingInfoType,
            RecordingType recordingType,
            RecordingGroupId? recordingGroupId)
            : base(
                cameraId,
                streamProfile,
                actionRules,
                weeklySchedules,
                recordingInfoType)
        {
            this.RecordingType = recordingType;
            // Null when none of the rules uses a recording group action.
            this.RecordingGroupId = recordingGroupId;
        }

        /// <summary>
        /// For continuous entries this is always Continuous. For motion entries it comes from the
        /// parser applied to the first motion rule.
        /// </summary>
        public RecordingType RecordingType { get; }

        public RecordingGroupId? RecordingGroupId { get; }
    }
}
