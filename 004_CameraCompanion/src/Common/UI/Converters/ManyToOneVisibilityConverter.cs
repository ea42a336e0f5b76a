/*
 * Combines several Visibility values into one: Visible only when all are Visible, otherwise
 * Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace CameraCompanion.Common.UI.Converters
{
    public class ManyToOneVisibilityConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibilities = values?.OfType<Visibility>().ToArray();
            // Null values, no Visibility entries or a target type other than Visibility give
            // UnsetValue; an empty result must not read as all Visible.
            if (values == null || visibilities.IsEmpty() || targetType != typeof(Visibility))
            {
                return DependencyProperty.UnsetValue;
            }

            return visibilities.All(vis => vis == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
