/*
 * Shows the skip-download control only while its progress step is ongoing and a command is bound
 * to it.
 */
namespace CameraCompanion.SetupWizard.Finish.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Contracts;
    using CameraCompanion.Common.UI.Converters;

    internal class SkipDownloadVisibilityConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The bindings must supply at least two values: a progress step status first, then a
            // command or null.
            Parameter.Requires(values[0] is ProgressStepStatus);
            Parameter.Requires(values[1] is ICommand || values[1] == null);
            var status = (ProgressStepStatus)values[0];
            var command = (ICommand)values[1];

            // Hidden, unlike Collapsed, keeps the control's layout space reserved, so surrounding
            // elements do not shift when it appears.
            return status == ProgressStepStatus.Ongoing && command != null ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
