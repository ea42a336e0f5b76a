/*
 * Combines several Visibility bindings into one. The result is Visible when at least one input is
 * Visible and Collapsed otherwise, so Hidden inputs count as not visible.
 */
namespace CameraCompanion.Common.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using CameraCompanion.Common.UI.Converters;

    /// <summary>
    /// Converter that returns <see cref="Visibility.Visible"/> if any of the
    /// supplied <see cref="Visibility"/> values is visible.
    /// </summary>
    internal class AnyVisibilitiesToVisibilityConverter : OneWayMultiValueConverter
    {
        /// <inheritdoc />
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Entries that are not Visibility values are dropped before the check; the
            // null-conditional keeps a null array from throwing here.
            var visibilities = values?.OfType<Visibility>().ToArray();

            if (values == null ||
                visibilities.IsEmpty() ||
                targetType != typeof(Visibility))
            {
                // When there are no usable inputs or the target is not Visibility, UnsetValue
                // tells the binding there is no value, so its fallback applies.
                return DependencyProperty.UnsetValue;
            }

            return visibilities.Any(vis => vis == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
