/*
 * Multiplies two bound doubles and returns the negated product as a bottom-only Thickness. A null
 * array or any other value count yields Binding.DoNothing, which leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class BottomMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Count() != 2)
                return Binding.DoNothing;

            var value1 = (double)values[0];
            var value2 = (double)values[1];

            // For values 40.0 and 0.5 the result is a Thickness of (0, 0, 0, -20).
            return new Thickness(0.0, 0.0, 0.0, -1.0 * value1 * value2);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
