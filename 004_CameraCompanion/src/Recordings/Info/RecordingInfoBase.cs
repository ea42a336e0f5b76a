/*
 * Holds the data shared by valid and invalid recording results: the camera, the chosen stream
 * profile, the action rules found, the weekly schedules those rules use, and whether it describes
 * motion or continuous recording.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Schedules;
using Axis.Vapix.ActionRules;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Info
{
    public abstract class RecordingInfoBase : IRecordingInfo
    {
        /// <summary>
        /// Only code in this assembly can construct it. Values are stored as given with no null
        /// checks, so StreamProfile may be null on invalid results.
        /// </summary>
        internal RecordingInfoBase(
            CameraId cameraId,
            StreamProfile streamProfile,
            IReadOnlyList<ActionRule> actionRule,
            IReadOnlyList<WeeklySchedule> weeklySchedules,
            RecordingInfoType recordingInfoType)
        {
            this.CameraId = cameraId;
            this.StreamProfile = streamProfile;
            this.ActionRules = actionRule;
            this.WeeklySchedules = weeklySchedules;
            this.RecordingInfoType = recordingInfoType;
        }

        public CameraId CameraId { get; }

        public StreamProfile StreamProfile { get; }

        public IReadOnlyList<ActionRule> ActionRules { get; }

        public IReadOnlyList<WeeklySchedule> WeeklySchedules { get; }

        public RecordingInfoType RecordingInfoType { get; }
    }
}
