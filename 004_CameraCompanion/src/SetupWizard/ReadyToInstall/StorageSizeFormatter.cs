/*
 * Turns a size in kilobytes into short text, dividing by 1000 until the value is below 500 or the
 * unit has reached TB.
 */
using System.Globalization;
using System.Linq;

namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    internal static class StorageSizeFormatter
    {
        private static readonly string[] SizeUnits = { "KB", "MB", "GB", "TB" };

        public static string Format(long sizeInKilobytes)
        {
            var remainingSize = (double)sizeInKilobytes;

            // Example: 1,500,000 KB becomes 1,500 MB after one division and 1.5 GB after two, then
            // shows as "1.5 GB" since 1.5 is below 500. TB takes whatever remains, with no upper
            // limit.
            foreach (var unit in SizeUnits.Take(SizeUnits.Length - 1))
            {
                if (remainingSize < 500)
                {
                    return FormatSize(remainingSize, unit);
                }
                remainingSize /= 1000;
            }

            return FormatSize(remainingSize, SizeUnits.Last());
        }

        private static string FormatSize(double size, string unit)
        {
            // Values below 10 keep one decimal place, and larger ones are rounded to whole units.
            var formatString = size < 10 ? "{0:F1} {1}" : "{0:F0} {1}";
            return string.Format(CultureInfo.CurrentCulture, formatString, size, unit);
        }
    }
}
