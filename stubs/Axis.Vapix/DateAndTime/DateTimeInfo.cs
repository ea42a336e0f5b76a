// Stand-in for the maker's Axis.Vapix device API: what the time-service API reports of a device clock.
namespace Axis.Vapix.DateAndTime
{
    using System;

    public class DateTimeInfo
    {
        public DateTimeInfo(DateTime utcDateTime, DateTime localDateTime, string posixTimeZone)
        {
            UtcDateTime = utcDateTime;
            LocalDateTime = localDateTime;
            PosixTimeZone = posixTimeZone;
        }

        public DateTime UtcDateTime { get; }

        public DateTime LocalDateTime { get; }

        public string PosixTimeZone { get; }
    }
}
