/*
 * Converts the weekly recurrence rule of a schedule to and from RRULE text. Building always writes
 * FREQ=WEEKLY and adds a BYDAY list only when days are given. Parsing pulls the FREQ value with
 * the shared regexes, then reads the recurrence type, BYDAY and INTERVAL out of that value. Only a
 * weekly rule with interval 1 is accepted; anything else ends in an exception rather than a
 * partial result. Weekday codes are the two-letter RFC 5545 abbreviations in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class Rfc5544RecurrenceRuleConverter : IRfc5544RecurrenceRuleConverter
    {
        public string BuildString(VeventWeeklyRecurrence vevent)
        {
            var sb = new StringBuilder();
            sb.Append("FREQ=");
            sb.Append("WEEKLY");

            // An empty day list yields just FREQ=WEEKLY, while Monday and Friday yield
            // FREQ=WEEKLY;BYDAY=MO,FR.
            if (vevent.Days.Any())
            {
                sb.Append(";");
                sb.Append(BuildWeekdaysString(vevent.Days));
            }

            return sb.ToString();
        }

        public VeventWeeklyRecurrence Parse(string rfc5545RecurrenceRule)
        {
            // The FREQ match takes everything after FREQ= to the end of the input. For
            // FREQ=WEEKLY;BYDAY=MO,FR the value is WEEKLY;BYDAY=MO,FR, and the later BYDAY and
            // INTERVAL lookups search inside it.
            var frequencyRuleMatch = Rfc5544Regex.GetFrequencyExpression.Match(rfc5545RecurrenceRule);

            if (!frequencyRuleMatch.Success || string.IsNullOrWhiteSpace(frequencyRuleMatch.Result(Rfc5544Regex.FrequencyMatchPattern)))
            {
                throw new Rfc5545ParseException(
                    $"The FREQ parameter in {rfc5545RecurrenceRule} is not found or not set, this parameter is required.");
            }

            var freqValue = frequencyRuleMatch.Result(Rfc5544Regex.FrequencyMatchPattern);

            // The type lookup finds the first frequency keyword in the value, ignoring case, so
            // WEEKLY;BYDAY=MO yields Weekly. Any type other than Weekly is rejected just below.
            var recurrenceType = ParseRecurrenceType(freqValue);
            var days = new List<DayOfWeek>();

            if (recurrenceType == VeventRecurrenceType.Weekly)
            {
                // A missing BYDAY leaves the day list empty. The schedule service then drops such
                // a schedule when listing.
                days = ParseByday(freqValue);
            }
            else
            {
                throw new Rfc5545ParseException(
                    $"This implementation do not support other recurrence type than WEEKLY. {rfc5545RecurrenceRule}.");
            }

            // A missing INTERVAL counts as 1, so FREQ=WEEKLY passes while FREQ=WEEKLY;INTERVAL=2
            // throws.
            var interval = ParseInterval(freqValue);
            if (interval != 1)
            {
                throw new Rfc5545ParseException(
                    $"This implementation do not support other interval than 1. {rfc5545RecurrenceRule}.");
            }

            return new VeventWeeklyRecurrence(days.AsReadOnly());
        }

        /// <summary>
        /// Joins the day codes in the given order with commas and no trailing comma. Duplicate days
        /// are written as given, so [Monday, Friday] gives BYDAY=MO,FR.
        /// </summary>
        private static string BuildWeekdaysString(ReadOnlyCollection<DayOfWeek> weekdays)
        {
            var sb = new StringBuilder();
            sb.Append("BYDAY=");
            for(var i = 0; i < weekdays.Count; i++)
            {
                sb.Append(BuildWeekdayString(weekdays[i]));
                if (i < weekdays.Count - 1)
                {
                    sb.Append(",");
                }
            }

            return sb.ToString();
        }

        private static string BuildWeekdayString(DayOfWeek dayOfWeek)
        {
            switch(dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "MO";
                case DayOfWeek.Tuesday:
                    return "TU";
                case DayOfWeek.Wednesday:
                    return "WE";
                case DayOfWeek.Thursday:
                    return "TH";
                case DayOfWeek.Friday:
                    return "FR";
                case DayOfWeek.Saturday:
                    return "SA";
                case DayOfWeek.Sunday:
                    return "SU";
                // Any value outside the seven DayOfWeek members, such as a cast integer, reaches
                // this branch and throws.
                default:
                    throw new InvalidOperationException($"Unknown weekday {dayOfWeek}");
            }
        }

        /// <summary>
        /// Returns 1 when INTERVAL is absent. A non-numeric value is rethrown as
        /// Rfc5545ParseException with the format error inside, and a value below 1, such as 0, is
        /// rejected.
        /// </summary>
        private static int ParseInterval(string freqValue)
        {
            var interval = 1;
            var intervalMatch = Rfc5544Regex.GetIntervalExpression.Match(freqValue);
            if (intervalMatch.Success)
            {
                var intervalAsString = intervalMatch.Result(Rfc5544Regex.IntervalMatchPattern);
                if (!string.IsNullOrEmpty(intervalAsString))
                {
                    try
                    {
                        interval = int.Parse(intervalAsString, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException ex)
                    {
                        throw new Rfc5545ParseException(
                            $"Unable to parse the INTERVAL parameter in RRULE:FREQ={freqValue}.",
                            ex);
                    }

                    if (interval < 1)
                    {
                        throw new Rfc5545ParseException(
                            $"The value of interval must me larger than 1, RRULE:FREQ={freqValue}.");
                    }
                }
            }

            return interval;
        }

        /// <summary>
        /// Splits the BYDAY value on commas and maps each code to a DayOfWeek, keeping order and
        /// duplicates. An unknown code such as XX throws InvalidOperationException from
        /// ParseDayOfWeek, which is not an Rfc5545ParseException.
        /// </summary>
        private static List<DayOfWeek> ParseByday(string freqValue)
        {
            var days = new List<DayOfWeek>();

            var bydayMatch = Rfc5544Regex.GetBydayExpression.Match(freqValue);
            if (bydayMatch.Success)
            {
                var weekdaysString = bydayMatch.Result(Rfc5544Regex.BydayMatchPattern);

                if (!string.IsNullOrWhiteSpace(weekdaysString))
                {
                    foreach(var weekday in ParseCommaDelimitedList(weekdaysString))
                    {
                        days.Add(ParseDayOfWeek(weekday));
                    }
                }
                else
                {
                    throw new Rfc5545ParseException(
                        $"Unable to parse the BYDAY parameter in RRULE:FREQ={freqValue}.");
                }
            }

            return days;
        }

        /// <summary>
        /// Matching ignores case, so mo and MO both give Monday.
        /// </summary>
        private static DayOfWeek ParseDayOfWeek(string weekday)
        {
            if (weekday.Equals("SU", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Sunday;

            if (weekday.Equals("MO", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Monday;

            if (weekday.Equals("TU", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Tuesday;

            if (weekday.Equals("WE", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Wednesday;

            if (weekday.Equals("TH", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Thursday;

            if (weekday.Equals("FR", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Friday;

            if (weekday.Equals("SA", StringComparison.OrdinalIgnoreCase))
                return DayOfWeek.Saturday;

            throw new InvalidOperationException($"Unexpected weekday: {weekday}");
        }

        /// <summary>
        /// Each regex match is one run of characters between commas, so MO,WE,FR gives MO, WE and
        /// FR. An empty item between two commas produces no entry.
        /// </summary>
        private static IList<string> ParseCommaDelimitedList(string paramList)
        {
            var result = new List<string>();
            for (var match = Rfc5544Regex.GetCommaDelimitedParameterExpression.Match(paramList); match.Success; match = match.NextMatch())
            {
                string parameter = match.Result(Rfc5544Regex.CommaDelimitedParamMatchPattern);
                result.Add(parameter);
            }

            return result;
        }

        /// <summary>
        /// An unrecognized or missing type throws InvalidOperationException rather than
        /// Rfc5545ParseException.
        /// </summary>
        private static VeventRecurrenceType ParseRecurrenceType(string freqValue)
        {
            var recurrenceTypeMatch = Rfc5544Regex.GetRecurrenceTypeExpression.Match(freqValue);
            if (recurrenceTypeMatch.Success)
            {
                var typeAsString = recurrenceTypeMatch.Result(Rfc5544Regex.RecurrenceTypeMatchPattern);
                if (typeAsString.Equals("YEARLY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Yearly;

                if (typeAsString.Equals("MONTHLY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Monthly;

                if (typeAsString.Equals("WEEKLY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Weekly;

                if (typeAsString.Equals("DAILY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Daily;

                if (typeAsString.Equals("HOURLY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Hourly;

                if (typeAsString.Equals("MINUTELY", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Minutely;

                if (typeAsString.Equals("Secondly", StringComparison.OrdinalIgnoreCase))
                    return VeventRecurrenceType.Secondly;

                throw new InvalidOperationException($"Unexpected recurrence type: {typeAsString}");
            }

            throw new InvalidOperationException($"Unable to parse the recurrence type of RRULE:{freqValue}.");
        }
    }
}
