/*
 * Reports whether the binding parameter equals the value after the parameter is converted to the
 * value's runtime type with the invariant culture.
 */
using System;
using System.Globalization;

namespace CameraCompanion.Common.UI.Converters
{
    public class EqualsToBoolConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, the parameter "2" becomes the int 2, so an int value of 2 gives true
            // and 3 gives false.
            return Equals(System.Convert.ChangeType(parameter, value.GetType(), CultureInfo.InvariantCulture), value);
        }
    }
}
