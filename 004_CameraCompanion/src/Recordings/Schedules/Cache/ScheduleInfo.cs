/*
 * Wraps the weekly schedules read from one device for caching. Empty builds a new instance with
 * its own empty list on each access.
 */
using System.Collections.Generic;

namespace CameraCompanion.Recordings.Schedules.Cache
{
    public class ScheduleInfo
    {
        internal ScheduleInfo(IList<WeeklySchedule> weeklySchedules)
        {
            this.WeeklySchedules = weeklySchedules;
        }

        public IList<WeeklySchedule> WeeklySchedules { get; }

        internal static ScheduleInfo Empty => new ScheduleInfo(new List<WeeklySchedule>());
    }
}
