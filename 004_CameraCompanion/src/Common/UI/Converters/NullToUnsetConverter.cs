/*
 * Passes non-null values through and turns null into UnsetValue, so the target falls back to its
 * default value instead of taking null.
 */
using System;
using System.Globalization;
using System.Windows;

namespace CameraCompanion.Common.UI.Converters
{
    internal class NullToUnsetConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? DependencyProperty.UnsetValue;
        }
    }
}
