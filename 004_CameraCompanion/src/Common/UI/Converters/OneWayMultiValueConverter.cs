using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters
{
    /// <summary>
    /// Base of multi-value converters that only convert from the sources to the target.
    /// </summary>
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
