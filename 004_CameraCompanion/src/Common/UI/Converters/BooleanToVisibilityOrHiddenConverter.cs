/*
 * Turns bound booleans into WPF visibility. A false value gives Hidden rather than Collapsed, so
 * the element keeps its layout space. Conversion is one-way: both ConvertBack methods throw.
 */
namespace CameraCompanion.Common.UI.Converters
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    internal class BooleanToVisibilityOrHiddenConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is Visible only when every value is a boxed true. Any false or non-bool
            // value, such as an unset binding, hides the element, and an empty array yields
            // Visible.
            return values.Any(value => !(value is bool) || !(bool)value)
                ? Visibility.Hidden
                : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
