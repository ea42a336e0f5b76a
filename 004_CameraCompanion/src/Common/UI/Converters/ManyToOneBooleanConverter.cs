/*
 * Combines several bindings into one bool that is true only when every bool among them is true.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CameraCompanion.Common.UI.Converters
{
    public class ManyToOneBooleanConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Entries that are not bool are ignored, so [true, "x", true] gives true; null or no
            // bools gives false.
            var bools = values?.OfType<bool>().ToArray();
            if (bools == null || bools.IsEmpty())
            {
                return false;
            }

            return bools.All(b => b);
        }
    }
}
