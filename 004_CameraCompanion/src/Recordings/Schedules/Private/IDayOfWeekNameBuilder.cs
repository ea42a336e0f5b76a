/*
 * Maps a DayOfWeek value to an abbreviated weekday name string.
 */
using System;

namespace CameraCompanion.Recordings.Schedules.Private;

internal interface IDayOfWeekNameBuilder
{
    string MakeWeekdayAbbreviation(DayOfWeek day);
}
