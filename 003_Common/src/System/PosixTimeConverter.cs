/*
 * Builds a POSIX TZ-style string for a time zone as it applies at a given time, and checks whether
 * a string starts with the fixed zone-name prefix. The standard offset is negated because POSIX
 * counts zones west of UTC as positive. The daylight part comes from the first adjustment rule
 * whose date range contains the time. GetActiveDstRules runs once for the daylight offset and
 * again for the transition rules, so both parts use the same rule. When no rule is active, the
 * string ends right after the second prefix.
 */
using Axis.Core.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Common.SystemServices
{
    internal class PosixTimeConverter : IPosixTimeConverter
    {
        private const string Id = "ACC";

        public string CreatePosixString(TimeZoneInfo timeZoneInfo, DateTime time)
        {
            Parameter.RequiresNotNull(timeZoneInfo, nameof(timeZoneInfo));

            // Example: base offset +01:00 with an active one-hour rule gives
            // "ACC-01:00:00ACC-02:00:00", followed by the two transitions.
            return
                Id + (-timeZoneInfo.BaseUtcOffset).ToString() +
                Id +
                GetDstOffset(timeZoneInfo, time) +
                ConvertToPosixDstString(timeZoneInfo, time);
        }

        public bool HasCorrectId(string posixValue)
        {
            Parameter.RequiresNotNull(posixValue, nameof(posixValue));

            return posixValue.StartsWith(Id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The comparisons are strict, so a time exactly at DateStart or DateEnd matches no rule.
        /// </summary>
        private static IList<TimeZoneInfo.AdjustmentRule> GetActiveDstRules(TimeZoneInfo timeZoneInfo, DateTime dateTime)
        {
            return timeZoneInfo.GetAdjustmentRules().Where(
                    rule => dateTime > rule.DateStart && dateTime < rule.DateEnd).ToList();
        }

        private static string GetDstOffset(TimeZoneInfo timeZoneInfo, DateTime time)
        {
            var activeRules = GetActiveDstRules(timeZoneInfo, time);

            if (activeRules.Any())
            {
                var localApplicableRule = activeRules.First();

                // The daylight offset is the base offset plus the rule's delta, negated like the
                // standard offset.
                return (-(timeZoneInfo.BaseUtcOffset + localApplicableRule.DaylightDelta)).ToString();
            }

            return string.Empty;
        }

        private static string ConvertToPosixDstString(TimeZoneInfo settings, DateTime time)
        {
            string daylightSavingsTimes = string.Empty;
            var activeRules = GetActiveDstRules(settings, time);
            if (activeRules.Any())
            {
                var localApplicableRule = activeRules.First();

                daylightSavingsTimes += ",";
                daylightSavingsTimes += ConvertToTzFormat(localApplicableRule.DaylightTransitionStart, time);
                daylightSavingsTimes += ",";
                daylightSavingsTimes += ConvertToTzFormat(localApplicableRule.DaylightTransitionEnd, time);
            }

            return daylightSavingsTimes;
        }

        private static string ConvertToTzFormat(TimeZoneInfo.TransitionTime transition, DateTime time)
        {
            if (transition.IsFixedDateRule)
            {
                // A fixed-date rule becomes a zero-based day of year plus a time. For example, 1
                // March in a non-leap year is day 60 and prints as "59/…". The year comes from the
                // time passed in, so leap years move the number.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}/{1}",
                    new DateTime(time.Year, transition.Month, transition.Day).DayOfYear - 1,
                    transition.TimeOfDay.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
            }

            // A floating rule becomes "Mm.w.d/time", where d is the DayOfWeek cast to int, so
            // Sunday is 0.
            return string.Format(
                CultureInfo.InvariantCulture,
                "M{0}.{1}.{2}/{3}",
                transition.Month,
                transition.Week,
                (int)transition.DayOfWeek,
                transition.TimeOfDay.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
