/*
 * Collapses the element when the value is null or its string form is empty; any other value,
 * whitespace included, gives Visible.
 */
using System;
using System.Globalization;
using System.Windows;

namespace CameraCompanion.Common.UI.Converters
{
    class EmptyStringToCollapsedConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
