/*
 * Lists the recurrence frequencies, with Unknown first so that it is the default.
 */
namespace CameraCompanion.Recordings.Schedules.Private;

internal enum VeventRecurrenceType
{
    Unknown,
    Yearly,
    Monthly,
    Weekly,
    Daily,
    Hourly,
    Minutely,
    Secondly
}
