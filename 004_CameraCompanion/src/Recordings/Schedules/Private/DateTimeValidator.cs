/*
 * Accepts a value only if it is a non-empty string that parses exactly as a time in one of six 12-
 * or 24-hour patterns under the current culture.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Globalization;
    using Axis.UI.Mvvm.Validation;
    using CameraCompanion.Properties;

    internal class DateTimeValidator : IValidationRule
    {
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var timeString = value as string;
            // The AM/PM designator may come before or after the time, so "8:30 PM" and "20:30"
            // both pass where the culture defines one.
            string[] parseFormats = { "h:mm tt", "hh:mm tt", "H:mm", "HH:mm", "tt h:mm", "tt hh:mm" };
            DateTime dateTime;
            if (!string.IsNullOrEmpty(timeString) && DateTime.TryParseExact(timeString, parseFormats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out dateTime))
            {
                return true;
            }
            
            this.ErrorMessage = Resources.AddSchedule_InvalidTimeFormat;
            return false;            
        }
    }
}
