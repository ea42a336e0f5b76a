/*
 * Turns a recording info's weekly schedules into a comma-separated list of their names for
 * display, with a separate text for an empty list.
 */
using CameraCompanion.Recordings.Info;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Recordings.Schedules
{
    static class ScheduleStringBuilder
    {
        public static string GetActiveSchedules(IRecordingInfo cameraRecordingInfo)
        {
            // A null info or a null schedule list gives an empty string, while an empty list gives
            // the always-on text below.
            if (cameraRecordingInfo?.WeeklySchedules == null)
            {
                return string.Empty;
            }
            IList<string> schedules = cameraRecordingInfo.WeeklySchedules.Select(weeklySchedule => weeklySchedule.Name).ToList();
            if (schedules.Any())
            {
                // Names are joined in list order, so A, B and C become "A, B, C"; a null name adds
                // an empty segment.
                return schedules.Aggregate((first, second) => first + ", " + second);
            }
            return Resources.RecordingSettingsSchedules_AlwaysOn;
        }
    }
}
