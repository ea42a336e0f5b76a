/*
 * Translates a date pattern between tokens like YYYY, MM and DD and percent codes like %Y, %m and
 * %d by plain substring replacement, applied in array order in both directions.
 */
using System;

namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal class DateFormatConverter : IDateFormatConverter
    {
        private static readonly Tuple<string, string>[] DateFormatReplacements =
        {
            new Tuple<string, string>("YYYY", "%Y"),
            new Tuple<string, string>("MM", "%m"),
            new Tuple<string, string>("DD", "%d")
        };

        public string ToCameraFormat(string dateFormat)
        {
            foreach (var format in DateFormatReplacements)
            {
                // Replace swaps every occurrence, so "YYYY-MM-DD" becomes "%Y-%m-%d" and all other
                // characters pass through unchanged.
                dateFormat = dateFormat.Replace(format.Item1, format.Item2);
            }
            return dateFormat;
        }

        public string FromCameraFormat(string dateFormat)
        {
            foreach (var format in DateFormatReplacements)
            {
                dateFormat = dateFormat.Replace(format.Item2, format.Item1);
            }
            return dateFormat;
        }
    }
}
