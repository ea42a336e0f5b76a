/*
 * Turns the timestamp of the oldest stored recording into localized text giving its age in the
 * largest unit (days, hours, minutes or seconds) whose rounded count is at least two.
 */
using CameraCompanion.Common.UI.Converters;

using Axis.Core.Logging;
using Axis.Vapix;

using System;
using System.Globalization;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.Converter
{
    /// <summary>
    /// Converts a nullable <see cref="DateTime"/> value to a text describing the oldest recording stored in seconds / minutes / hours / days.
    /// </summary>
    public class OldestRecordingTextConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-DateTime input yields null, so the bound target shows nothing.
            if (!(value is DateTime oldest))
            {
                return null;
            }

            // The age is measured against UtcNow, so the incoming value is treated as UTC.
            var diff = DateTime.UtcNow - oldest;
            if (diff < TimeSpan.Zero)
            {
                Log.Warn("Oldest recording is newer then now, now: {0}, oldest: {1}", DateTime.UtcNow, oldest);
                return Resources.OldestRecordingHelper_NotApplicable;
            }

            // Math.Round rounds halves to even, so 1.6 days gives 2 days, while 1.4 days rounds to
            // 1 and falls through to hours, giving 34 hours.
            var diffAsDays = Math.Round(diff.TotalDays);
            if (diffAsDays >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Days, diffAsDays);
            }

            var diffAsHours = Math.Round(diff.TotalHours);
            if (diffAsHours >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Hours, diffAsHours);
            }

            var diffAsMinutes = Math.Round(diff.TotalMinutes);
            if (diffAsMinutes >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Minutes, diffAsMinutes);
            }

            var diffAsSeconds = Math.Round(diff.TotalSeconds);
            return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Seconds, diffAsSeconds);
        }
    }
}
