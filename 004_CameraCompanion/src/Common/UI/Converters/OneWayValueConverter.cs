using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters
{
    /// <summary>
    /// Base of converters that only convert from the source to the target; converting back is not
    /// supported.
    /// </summary>
    public abstract class OneWayValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
