/*
 * Writes and reads the three-line VEVENT definition stored on a device, handing the date-times and
 * the RRULE to their own converters. BuildString emits DTSTART, DTEND and RRULE lines joined by
 * newline characters, with no trailing newline. Parse finds each line independently and requires
 * all three. TryParse is the non-throwing entry point used when listing schedules.
 */
using System;
using System.Text;
using Axis.Core.Logging;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class Rfc5545VeventConverter : IRfc5545VeventConverter
    {
        private readonly IRfc5545DateTimeConverter dateTimeConverter;
        private readonly IRfc5544RecurrenceRuleConverter recurrenceRuleConverter;

        public Rfc5545VeventConverter(
            IRfc5545DateTimeConverter dateTimeConverter,
            IRfc5544RecurrenceRuleConverter recurrenceRuleConverter)
        {
            this.dateTimeConverter = dateTimeConverter;
            this.recurrenceRuleConverter = recurrenceRuleConverter;
        }

        public string BuildString(Vevent vevent)
        {
            var sb = new StringBuilder();
            sb.Append("DTSTART:");
            sb.Append(dateTimeConverter.BuildString(vevent.StartTime));
            sb.Append("\n");
            sb.Append("DTEND:");
            sb.Append(dateTimeConverter.BuildString(vevent.EndTime));
            sb.Append("\n");
            sb.Append("RRULE:");
            sb.Append(recurrenceRuleConverter.BuildString(vevent.Recurrence));
            return sb.ToString();
        }

        public Vevent Parse(string vevent)
        { 
            var dtStartNullable = new DateTime?();
            var dtEndNullable = new DateTime?();
            VeventWeeklyRecurrence rule = null;

            var dtstartMatch = Rfc5544Regex.GetDtstartExpression.Match(vevent);
            if (dtstartMatch.Success)
            {
                dtStartNullable = dateTimeConverter.Parse(dtstartMatch.Result(Rfc5544Regex.DtstartMatchPattern));
            }

            var dtendMatch = Rfc5544Regex.GetDtendExpression.Match(vevent);
            if (dtendMatch.Success)
            {
                dtEndNullable = dateTimeConverter.Parse(dtendMatch.Result(Rfc5544Regex.DtendMatchPattern));
            }

            var rruleMatch = Rfc5544Regex.GetRruleExpression.Match(vevent);
            if (rruleMatch.Success)
            {
                rule = recurrenceRuleConverter.Parse(rruleMatch.Result(Rfc5544Regex.RruleMatchPattern));
            }

            // Line order does not matter, since each key is searched separately, but a missing key
            // fails the whole parse. Date-time and rule errors from the other converters are
            // already thrown before this point.
            if (!dtStartNullable.HasValue || !dtEndNullable.HasValue || rule == null)
            {
                throw new Rfc5545ParseException($"Unable to read the DTSTART, DTEND and RRULE parameters from {vevent}");
            }

            return new Vevent(dtStartNullable.Value, dtEndNullable.Value, rule);
        }

        /// <summary>
        /// Returns null instead of throwing only for Rfc5545ParseException, after logging it. Other
        /// exception types propagate to the caller.
        /// </summary>
        public Vevent TryParse(string rfc5545Vevent)
        {
            Vevent vevent = null;
            try
            {
                vevent = Parse(rfc5545Vevent);
            }
            catch (Rfc5545ParseException ex)
            {
                Log.Warn("Failed to parse {0} string: {1}", ex, rfc5545Vevent);
            }

            return vevent;
        }
    }
}
