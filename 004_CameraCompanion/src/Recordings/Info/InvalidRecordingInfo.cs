/*
 * Represents a motion or continuous recording setup that RecordingInfoService could not accept. It
 * carries only the shared base data, with no recording type or recording group.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Schedules;
using Axis.Vapix.ActionRules;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Info
{
    public class InvalidRecordingInfo : RecordingInfoBase
    {
        /// <summary>
        /// Here the stream profile can be null and the rules and schedules can be empty, since the
        /// service also builds this when no rule or matching profile was found.
        /// </summary>
        internal InvalidRecordingInfo(
            CameraId cameraId,
            StreamProfile streamProfile,
            IReadOnlyList<ActionRule> actionRules,
            IReadOnlyList<WeeklySchedule> weeklySchedules,
            RecordingInfoType recordingInfoType)
            : base(
                cameraId,
                streamProfile,
                actionRules,
                weeklySchedules,
                recordingInfoType)
        {
        }
    }
}
