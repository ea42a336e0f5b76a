namespace Common.Extensions
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Class that hold DateTime extensions.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Gets the string representation of the date and time in ISO 8601 format.
        /// </summary>
        /// <param name="dateTime">The value being modified.</param>
        /// <returns>The date time string formatted in ISO format.</returns>
        public static string AsIso8601(this DateTime dateTime)
        {
            // The round-trip format "o" keeps the offset or Z and seven fractional digits, for
            // example 2020-01-02T03:04:05.1234567Z.
            return dateTime.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the string representation of the date and time in log format.
        /// </summary>
        /// <param name="dateTime">The value being modified.</param>
        /// <returns>The date time string formatted in log format.</returns>
        public static string AsLogFormat(this DateTime dateTime)
        {
            // The invariant culture and HH give a 24-hour clock with fixed separators regardless
            // of the user locale. No time zone is written.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
        }
    }
}
