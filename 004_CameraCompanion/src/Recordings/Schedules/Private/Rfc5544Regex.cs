/*
 * Holds the shared regular expressions that pull the DTSTART, DTEND and RRULE lines out of a
 * VEVENT string, and the FREQ, BYDAY, INTERVAL and type values out of a rule. Each pattern
 * captures into a named group. The matching ${name} constant is passed to Match.Result to read
 * that group's text, so a constant and its pattern must use the same group name.
 */
using System.Text.RegularExpressions;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal static class Rfc5544Regex
    {
        public const string CommaDelimitedParamMatchPattern = "${commaparam}";
        public const string DtstartMatchPattern = "${dtstart}";
        public const string DtendMatchPattern = "${dtend}";
        public const string RruleMatchPattern = "${rrule}";
        public const string RecurrenceTypeMatchPattern = "${type}";
        public const string FrequencyMatchPattern = "${freq}";
        public const string BydayMatchPattern = "${byday}";
        public const string IntervalMatchPattern = "${interval}";

        private const string GetCommaDelimitedPattern = @"(?<commaparam>[^,|$]+)";
        /// <summary>
        /// The value runs from just after the key up to the line break, so each line's value is
        /// captured on its own.
        /// </summary>
        private const string GetDtstartPattern = @"dtstart:(?<dtstart>[^\n|\r\|\r\n]+)";
        private const string GetDtendPattern = @"dtend:(?<dtend>[^\n|\r\|\r\n]+)";
        private const string GetRrulePattern = @"rrule:(?<rrule>[^\n|\r\|\r\n]+)";
        /// <summary>
        /// This group takes the rest of the input after freq=, including any later parameters,
        /// which is why BYDAY and INTERVAL are later searched inside the captured value.
        /// </summary>
        private const string GetFreqPattern = @"freq=(?<freq>[^$]+)";
        private const string GetByDayPattern = @"byday=(?<byday>[^;|$]+)";
        private const string GetIntervalPattern = @"interval=(?<interval>[^;|$]+)";
        private const string GetRecurrenceTypePattern = @"(?<type>yearly|monthly|weekly|daily|hourly|minutely|secondly)";

        /// <summary>
        /// IgnoreCase lets the lowercase patterns match upper-case keys such as DTSTART: and FREQ=.
        /// Compiled builds each expression once for these static fields.
        /// </summary>
        public static readonly RegexOptions RegexOptions = RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled;

        public static readonly Regex GetCommaDelimitedParameterExpression = new Regex(GetCommaDelimitedPattern, RegexOptions);
        public static readonly Regex GetDtstartExpression = new Regex(GetDtstartPattern, RegexOptions);
        public static readonly Regex GetDtendExpression = new Regex(GetDtendPattern, RegexOptions);
        public static readonly Regex GetRruleExpression = new Regex(GetRrulePattern, RegexOptions);
        public static readonly Regex GetFrequencyExpression = new Regex(GetFreqPattern, RegexOptions);
        public static readonly Regex GetBydayExpression = new Regex(GetByDayPattern, RegexOptions);
        public static readonly Regex GetIntervalExpression = new Regex(GetIntervalPattern, RegexOptions);
        public static readonly Regex GetRecurrenceTypeExpression = new Regex(GetRecurrenceTypePattern, RegexOptions);
    }
}
