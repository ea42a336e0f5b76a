/*
 * Converts a weekly VEVENT recurrence to and from its RRULE text.
 */
namespace CameraCompanion.Recordings.Schedules.Private;

internal interface IRfc5544RecurrenceRuleConverter
{
    string BuildString(VeventWeeklyRecurrence vevent);

    VeventWeeklyRecurrence Parse(string rfc5545RecurrenceRule);
}
