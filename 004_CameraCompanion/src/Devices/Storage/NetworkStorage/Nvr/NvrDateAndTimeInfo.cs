/*
 * Holds an NVR's time zone, its daylight-saving flag and one DateTime parsed from separate date
 * and time strings. The constructor rejects null strings, but it accepts strings that do not
 * parse.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    public class NvrDateAndTimeInfo
    {
        public NvrDateAndTimeInfo(
            string timeZone,
            string date,
            string time,
            bool daylightSaving)
        {
            Parameter.RequiresNotNull(timeZone);
            Parameter.RequiresNotNull(date);
            Parameter.RequiresNotNull(time);

            this.TimeZone = timeZone;
            this.DaylightSaving = daylightSaving;
            this.DateTime = ParseDateTime(date, time);
        }

        public string TimeZone { get; }

        public bool DaylightSaving { get; }

        public DateTime DateTime { get; }

        private static DateTime ParseDateTime(string date, string time)
        {
            // Date and time are joined with a single space before parsing. The invariant
            // formatting only affects how the two strings are joined; TryParse itself reads the
            // result with the current culture.
            if (!DateTime.TryParse(FormattableString.Invariant($"{date} {time}"), out DateTime parsedDateTime))
            {
                Log.Warn($"Failed to parse date and time {date} {time}");
            }

            // If parsing fails, parsedDateTime is default(DateTime), which is DateTime.MinValue.
            // That value is stored after the warning, and no exception is thrown.
            return parsedDateTime;
        }
    }
}
