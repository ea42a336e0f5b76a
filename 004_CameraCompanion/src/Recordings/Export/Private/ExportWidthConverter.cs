/*
 * Turns two bound widths into their absolute difference for a multi-binding; it works one way
 * only, as ConvertBack throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Recordings.Export.Private
{
    internal class ExportWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This situation should not happen but still do not want exceptions thrown.

            if (values.Length != 2 || values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                // Leaves the target property at its current value rather than writing a width.
                return Binding.DoNothing;
            }

            double labelWidth = (double)values[0];
            double controlWidth = (double)values[1];

            // Abs makes the order irrelevant: 120 and 300, or 300 and 120, both give 180.
            double maxWidth = Math.Abs(labelWidth - controlWidth);

            return maxWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
