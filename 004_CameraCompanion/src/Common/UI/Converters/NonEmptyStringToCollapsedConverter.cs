/*
 * The inverse of the empty-string converter: Visible for null or empty text, Collapsed for any
 * other value.
 */
using System;
using System.Globalization;
using System.Windows;

namespace CameraCompanion.Common.UI.Converters
{
    class NonEmptyStringToCollapsedConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return String.IsNullOrEmpty(value?.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
