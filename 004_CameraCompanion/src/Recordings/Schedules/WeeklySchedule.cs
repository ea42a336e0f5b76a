namespace CameraCompanion.Recordings.Schedules
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A named recording schedule on a device: a time of day span repeated on the given weekdays.
    /// The id is the device's schedule id, null until the device has stored it.
    /// </summary>
    public class WeeklySchedule
    {
        public WeeklySchedule(string name, TimeSpan startTime, TimeSpan endTime, ReadOnlyCollection<DayOfWeek> days, string id)
        {
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
            Days = days;
            Id = id;
        }

        public string Name { get; }

        public TimeSpan StartTime { get; }

        public TimeSpan EndTime { get; }

        public ReadOnlyCollection<DayOfWeek> Days { get; }

        public string Id { get; }

        public override string ToString() => $"{Name} {StartTime}-{EndTime} {string.Join(",", Days)}";
    }
}
