/*
 * Maps a bound boolean to a horizontal offset for one-way bindings: true gives -158.0 and false
 * gives 0.0.
 */
using CameraCompanion.Common.UI.Converters;
using System;
using System.Globalization;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class BoolToXPositionConverter: OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? -158.0 : 0.0;
        }
    }
}
