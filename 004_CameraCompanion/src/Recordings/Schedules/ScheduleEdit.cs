using System;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// One schedule edit in the schedule control: the schedule OldId was replaced by NewId at
    /// EditTimestamp (UTC).
    /// </summary>
    public class ScheduleEdit
    {
        public string OldId { get; set; }

        public string NewId { get; set; }

        public DateTime EditTimestamp { get; set; }
    }
}
