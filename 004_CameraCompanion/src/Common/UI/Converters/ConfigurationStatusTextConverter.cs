/*
 * Turns a ConfigurationStatus into the localized text shown for it. Values of any other type,
 * including null, return Binding.DoNothing, which leaves the target's current value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.Converters
{
    public class ConfigurationStatusTextConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test also rejects null, so the unboxing cast below cannot fail.
            if (value is ConfigurationStatus)
            {
                switch ((ConfigurationStatus)value)
                {
                    case ConfigurationStatus.Ok:
                        return Resources.ConfigurationStatus_Ok;
                    // NoContact and InvalidCredentials reuse the SearchStatus texts rather than
                    // ConfigurationStatus ones.
                    case ConfigurationStatus.NoContact:
                        return Resources.SearchStatus_NoContact;
                    case ConfigurationStatus.InvalidCredentials:
                        return Resources.SearchStatus_InvalidCredentials;
                    case ConfigurationStatus.UntrustedCertificate:
                        return Resources.ConfigurationStatus_UntrustedCertificate;
                    // Both configuration states share one message, so the user cannot tell an
                    // error from a needed update.
                    case ConfigurationStatus.ConfigurationError:
                    case ConfigurationStatus.ConfigurationNeedsUpdate:
                        return Resources.ConfigurationStatus_ConfigurationError;
                    case ConfigurationStatus.Unknown:
                    case ConfigurationStatus.Error:
                        return Resources.ConfigurationStatus_UnknownError;
                    // While loading, an empty string blanks the text instead of keeping the old
                    // message.
                    case ConfigurationStatus.Loading:
                        return string.Empty;
                    default:
                        // Any enum value not listed above throws, so a new status needs a case
                        // here.
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }

            return Binding.DoNothing;
        }
    }
}
