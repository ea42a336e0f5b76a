/*
 * Maps each of the seven DayOfWeek values to its localized abbreviation from resources; the
 * add/edit dialog uses these as weekday labels.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using CameraCompanion.Properties;

    internal class DayOfWeekNameBuilder : IDayOfWeekNameBuilder
    {
        public string MakeWeekdayAbbreviation(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Friday:
                    return Resources.Weekday_FridayAbbreviation;
                case DayOfWeek.Monday:
                    return Resources.Weekday_MondayAbbreviation;
                case DayOfWeek.Saturday:
                    return Resources.Weekday_SaturdayAbbreviation;
                case DayOfWeek.Sunday:
                    return Resources.Weekday_SundayAbbreviation;
                case DayOfWeek.Thursday:
                    return Resources.Weekday_ThursdayAbbreviation;
                case DayOfWeek.Tuesday:
                    return Resources.Weekday_TuesdayAbbreviation;
                case DayOfWeek.Wednesday:
                    return Resources.Weekday_WednesdayAbbreviation;
            }

            // Reached only for integers cast to DayOfWeek outside the seven named days, such as
            // (DayOfWeek)7.
            throw new InvalidOperationException("Unknown day");
        }
    }
}
