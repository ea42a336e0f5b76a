/*
 * Builds and parses whole Vevent strings, with both Parse and TryParse forms.
 */
namespace CameraCompanion.Recordings.Schedules.Private;

internal interface IRfc5545VeventConverter
{
    string BuildString(Vevent vevent);

    Vevent Parse(string vevent);

    Vevent TryParse(string rfc5545Vevent);
}
