/*
 * One recording setup on a camera: the stream profile used, its action rules and weekly schedules,
 * and whether it records on motion or continuously.
 */
using System.Collections.Generic;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.Info
{
    public interface IRecordingInfo
    {
        CameraId CameraId { get; }
        StreamProfile StreamProfile { get; }
        IReadOnlyList<ActionRule> ActionRules { get; }
        IReadOnlyList<WeeklySchedule> WeeklySchedules { get; }
        RecordingInfoType RecordingInfoType { get; }
    }
}
