/*
 * Inverts a bound Visibility in one direction only: Visible becomes Hidden, and both Hidden and
 * Collapsed become Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using CameraCompanion.Common.UI.Converters;

namespace CameraCompanion.SetupWizard.Private
{
    internal class VisibleHiddenConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Visibility visibility))
            {
                // Input that is not a Visibility, null included, leaves the target property
                // unchanged.
                return System.Windows.Data.Binding.DoNothing;
            }

            return visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
