/*
 * Binding converter that passes non-null values through and turns null into
 * DependencyProperty.UnsetValue. The target property then falls back to its default value instead
 * of receiving null.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using System.Globalization;
    using System.Windows;
    using CameraCompanion.Common.UI.Converters;

    internal class NullImageConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? DependencyProperty.UnsetValue;
        }
    }
}
