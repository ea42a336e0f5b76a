/*
 * Multi-value converter that decides whether the progress indicator shows, using the status and
 * the ticked flag. An unticked row always shows it; a ticked row shows it only for Stopped,
 * NotInstalled, Configuring and CheckingStatus.
 */
using System;
using System.Globalization;
using System.Windows;
using Axis.Core.Contracts;
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.RemoteAccess.Installation;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    class RemoteAccessStatusToProgressVisibilityConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter.Requires(values[0] is RemoteAccessStatus);
            Parameter.Requires(values[1] is bool);

            var status = (RemoteAccessStatus)values[0];
            var ticked = (bool)values[1];

            // The flag is checked before the status, so (Running, false) gives Visible while
            // (Running, true) gives Collapsed.
            if (!ticked)
                return Visibility.Visible;
            switch (status)
            {
                case RemoteAccessStatus.Stopped:
                case RemoteAccessStatus.NotInstalled:
                case RemoteAccessStatus.Configuring:
                case RemoteAccessStatus.CheckingStatus:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }
    }
}
