/*
 * Turns a ConnectionStatus into localized status text. Non-ConnectionStatus values, and statuses
 * that have no message, return Binding.DoNothing so the target keeps its current value.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters
{
    public class ConnectionStatusTextConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionStatus)
            {
                switch ((ConnectionStatus)value)
                {
                    case ConnectionStatus.Ok:
                        return Resources.ConfigurationStatus_Ok;
                    case ConnectionStatus.NoContact:
                    // A device still in discovery shows the same text as one that cannot be
                    // reached.
                    case ConnectionStatus.InDiscovery:
                        return Resources.SearchStatus_NoContact;
                    case ConnectionStatus.InvalidCredentials:
                        return Resources.SearchStatus_InvalidCredentials;
                    case ConnectionStatus.UntrustedCertificate:
                        return Resources.SearchStatus_UntrustedCertificate;
                    // These two statuses leave whatever text was shown before unchanged instead of
                    // clearing it.
                    case ConnectionStatus.InMaintenance:
                    case ConnectionStatus.Unknown:
                        return Binding.DoNothing;
                    default:
                        // Unlisted enum values throw, so every new ConnectionStatus member needs a
                        // case here.
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }

            return Binding.DoNothing;
        }
    }
}
