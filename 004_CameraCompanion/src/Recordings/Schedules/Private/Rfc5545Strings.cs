/*
 * Holds the literal iCalendar (RFC 5545) tokens used to build and parse event text. Property
 * prefixes end with a colon, rule parts end with an equals sign, weekdays are two-letter codes and
 * frequencies are named values.
 */
namespace CameraCompanion.Recordings.Schedules.Private;

internal static class Rfc5545Strings
{
    public const string DtstartParameter = "DTSTART:";
    public const string DtendParameter = "DTEND:";
    public const string RruleParameter = "RRULE:";
    /// <summary>
    /// Property lines are separated by a single line feed character.
    /// </summary>
    public const string LineFeed = "\n";
    public const string FrequencyParameter = "FREQ=";
    public const string BydayParameter = "BYDAY=";
    public const string CommaDelimiter = ",";

    public const string Monday = "MO";
    public const string Tuesday = "TU";
    public const string Wednesday = "WE";
    public const string Thursday = "TH";
    public const string Friday = "FR";
    public const string Saturday = "SA";
    public const string Sunday = "SU";

    public const string Yearly = "YEARLY";
    public const string Monthly = "MONTHLY";
    public const string Weekly = "WEEKLY";
    public const string Daily = "DAILY";
    public const string Hourly = "HOURLY";
    public const string Minutely = "MINUTELY";
    public const string Secondly = "Secondly";
}
