/*
 * Maps a PasswordStrength to its localized message, and gives an empty string for null.
 */
using Axis.Core.Contracts;
using Axis.UI.Controls.Passwords;
using CameraCompanion.Properties;
using System;
using System.Globalization;

namespace CameraCompanion.Common.UI.Converters
{
    internal class PasswordStrengthToMessageConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
                
            // The value must be a boxed PasswordStrength; any other type makes this unboxing cast
            // throw.
            switch ((PasswordStrength)value)
            {
                case PasswordStrength.NoPassword:
                    return Resources.PasswordStrengthMessage_No_Password;
                case PasswordStrength.Weak:
                    return Resources.PasswordStrengthMessage_Weak;
                case PasswordStrength.Fair:
                    return Resources.PasswordStrengthMessage_Fair;
                case PasswordStrength.Good:
                    return Resources.PasswordStrengthMessage_Good;
                case PasswordStrength.Strong:
                    return Resources.PasswordStrengthMessage_Strong;
                default:
                    // An unlisted strength is reported through Asserter.Fail, and an empty message
                    // is returned after that call.
                    Asserter.Fail("Unknown password strength.");
                    return string.Empty;
            }
        }
    }
}
