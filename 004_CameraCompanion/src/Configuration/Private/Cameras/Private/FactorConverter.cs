/*
 * One-way WPF converter that multiplies a bound double by the factor given as the string converter
 * parameter; ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal class FactorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = (double)value;
            // The factor is parsed with the binding's culture: value 200 with parameter "0.5"
            // under a dot-decimal culture gives 100.
            double multiplyer = double.Parse((string)parameter, culture);
            return val * multiplyer;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
