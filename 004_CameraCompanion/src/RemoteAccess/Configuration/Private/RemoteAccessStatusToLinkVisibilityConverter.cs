/*
 * One-way WPF converter that turns a RemoteAccessStatus into the visibility of a link. Six problem
 * statuses, including Error, WaitingToBeConfigured and NoConnectivity, give Visible; every other
 * status gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using Axis.Core.Contracts;
using CameraCompanion.Common.UI.Converters;
using CameraCompanion.RemoteAccess.Installation;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    class RemoteAccessStatusToLinkVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Rejects a value that is not a RemoteAccessStatus, null included, before the unboxing
            // cast on the next line.
            Parameter.Requires(value is RemoteAccessStatus);
            var status = (RemoteAccessStatus)value;
            switch (status)
            {
                case RemoteAccessStatus.Error:
                case RemoteAccessStatus.WaitingToBeConfigured:
                case RemoteAccessStatus.InvalidCredentials:
                case RemoteAccessStatus.NoContact:
                case RemoteAccessStatus.NotSupported:
                case RemoteAccessStatus.NoConnectivity:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }
    }
}
