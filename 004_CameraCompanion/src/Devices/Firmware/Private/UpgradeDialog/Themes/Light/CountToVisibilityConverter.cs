/*
 * A WPF value converter that shows an element only when a list of camera snapshot view models has
 * at least one entry. It also works as a markup extension, so XAML can use it inline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using CameraCompanion.Cameras.CameraSnapshot;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog.Themes.Light
{
    internal class CountToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IReadOnlyList<ICameraSnapshotViewModel> cameraSnapshotViewModels = value as IReadOnlyList<ICameraSnapshotViewModel>;

            if (cameraSnapshotViewModels == null)
            {
                // Any other value leaves the binding target unchanged, instead of forcing it to
                // Collapsed.
                return Binding.DoNothing;
            }

            return cameraSnapshotViewModels.Any() ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each use in XAML gets a fresh converter, so no resource declaration is needed.
            return new CountToVisibilityConverter();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only, so a two-way binding through it throws.
            throw new NotSupportedException();
        }
    }
}
