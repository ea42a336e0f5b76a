/*
 * Formats and parses RFC 5545 local date-times in the fixed form yyyyMMdd'T'HHmmss with the
 * invariant culture.
 */
using System;
using System.Globalization;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class Rfc5545DateTimeConverter : IRfc5545DateTimeConverter
    {
        private const string Rfc5545DateTimeFormat = "yyyyMMdd'T'HHmmss";

        /// <summary>
        /// Fills the pattern array on first read and returns that same array afterwards.
        /// </summary>
        private static string[] Rfc5545DateTimePatterns => formats.Length != 0
            ? formats
            : formats = new[] { Rfc5545DateTimeFormat };

        private static string[] formats = {};
        
        public string BuildString(DateTime dateTime)
        {
            return dateTime.ToString(Rfc5545DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Input must match the format exactly. A UTC value ending in Z or a date-only value fails
        /// and, like null or empty input, surfaces as Rfc5545ParseException. The parsed result has
        /// unspecified kind.
        /// </summary>
        public DateTime Parse(string rfc5545DateTime)
        {
            DateTime result;
            if (!string.IsNullOrEmpty(rfc5545DateTime))
            {
                try
                {
                    result = DateTime.ParseExact(rfc5545DateTime, Rfc5545DateTimePatterns, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                }
                catch (FormatException e)
                {
                    throw new Rfc5545ParseException($"Failed to parse the string {rfc5545DateTime}.", e);
                }
            }
            else
            {
                throw new Rfc5545ParseException("Cannot parse a string that is null or empty.");
            }

            return result;
        }
    }
}
