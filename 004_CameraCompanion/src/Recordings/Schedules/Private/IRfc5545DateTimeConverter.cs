/*
 * Converts DateTime values to and from RFC 5545 date-time strings.
 */
using System;

namespace CameraCompanion.Recordings.Schedules.Private;
internal interface IRfc5545DateTimeConverter
{
    string BuildString(DateTime dateTime);

    DateTime Parse(string rfc5545DateTime);
}
