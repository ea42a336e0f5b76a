/*
 * Turns a bitrate in bits per second into a display string. It picks Mbps, Kbps or bps by
 * magnitude and shows a dash with Kbps for zero.
 */
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class BitrateConverter : OneWayValueConverter
    {
        private const string UnknownBitrate = "-";
        private const string Format = "{0} {1}";
        private const double OneMillion = 1000000;
        private const double OneThousand = 1000;
        private const double MegabitThreshold = 1;
        private const double KilobitThreshold = 0.1;
        private const int FractionalDigits = 2;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            // The value must be a boxed double; an int or any other boxed type makes this unboxing
            // cast throw InvalidCastException.
            var bitrate = (double) value;
            if (bitrate == 0)
            {
                return string.Format(culture, Format, UnknownBitrate, Resources.BitrateConverter_Kbps);
            }

            // Rounding happens before the threshold test. For example, 999,999 bps becomes
            // 0.999999, which rounds to 1, so it is shown as 1 Mbps.
            var megabits = Math.Round(bitrate / OneMillion, FractionalDigits);
            if (megabits >= MegabitThreshold)
            {
                return string.Format(culture, Format, megabits, Resources.BitrateConverter_Mbps);
            }

            // For example, 100 bps gives 0.1, which is shown as 0.1 Kbps; 40 bps gives 0.04, which
            // is below 0.1, so it falls through to the plain bps format.
            var kilobits = Math.Round(bitrate / OneThousand, FractionalDigits);
            if (kilobits >= KilobitThreshold)
            {
                return string.Format(culture, Format, kilobits, Resources.BitrateConverter_Kbps);
            }

            return string.Format(culture, Format, Math.Round(bitrate, FractionalDigits), Resources.BitrateConverter_bps);
        }
    }
}
