/*
 * Formats a per-day storage estimate, given in kilobytes, as a range from the estimate up to twice
 * the estimate. The unit is GB, MB or KB, chosen by the size of the lower bound; zero shows a dash
 * with the KB unit.
 */
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageEstimationConverter : OneWayValueConverter
    {
        private const string UnknownBitrate = "-";
        private const string EstimationLimitsFormat = "{0} - {1} {2}";
        private const string UnknownBitrateFormat = "{0} {1}";
        
        private const double ConvertThreshold = 1;
        private const double ByteConvertFactor = 1024;
        /// <summary>
        /// The input is already in KB, so 1024 × 1024 converts it straight to GB.
        /// </summary>
        private const double GigabyteFactor = 1024 * 1024;
        private const double UpperLimitFactor = 2;
        private const double LowerLimitFactor = 1;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            var kilobytes = (double) value;
            if (kilobytes == 0)
            {
                return string.Format(culture, UnknownBitrateFormat, UnknownBitrate,
                    Resources.StorageEstimationConverter_KB_per_day);
            }

            var upperLimit = kilobytes * UpperLimitFactor;
            var lowerLimit = kilobytes * LowerLimitFactor;
            // GB bounds are rounded up to whole numbers and used only when the rounded lower bound
            // is above 1. Anything at or below 1 GB rounds to 1 and falls through to MB. For
            // example, 10,546,875 KB is 10.06 GB, giving 11; the upper bound is 20.12 GB, giving
            // 21, so the text is "11 - 21 GB".
            var lowerLimitInGb = RoundUp(lowerLimit / GigabyteFactor);
            if (lowerLimitInGb > ConvertThreshold)
            {
                var upperLimitInGb = RoundUp(upperLimit / GigabyteFactor);
                return string.Format(culture, EstimationLimitsFormat, lowerLimitInGb, upperLimitInGb,
                    Resources.StorageEstimationConverter_GB_per_day);
            }

            // For example, 5,000 KB is 4.88 MB, which rounds to 5; the upper bound is 9.77 MB,
            // which rounds to 10, giving "5 - 10 MB".
            var lowerLimitInMb = lowerLimit / ByteConvertFactor;
            if (lowerLimitInMb > ConvertThreshold)
            {
                var upperLimitInMb = TruncateSingulars(upperLimit / ByteConvertFactor);
                return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(lowerLimitInMb),
                    upperLimitInMb, Resources.StorageEstimationConverter_MB_per_day);
            }

            return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(lowerLimit),
                TruncateSingulars(upperLimit), Resources.StorageEstimationConverter_KB_per_day);
        }

        private static double RoundUp(double value)
        {
            return Math.Ceiling(value);
        }

        /// <summary>
        /// Above 10, the value is cut down to a multiple of ten, so 47.9 becomes 40. At or below
        /// 10, it is rounded to the nearest whole number, and halves go to the even neighbour, so
        /// 2.5 becomes 2.
        /// </summary>
        private static double TruncateSingulars(double value)
        {
            return value > 10 ? Math.Truncate(value / 10) * 10 : Math.Round(value);
        }
    }
}
