/*
 * Accepts a camera name only when the value is a string that is not blank and contains no
 * semicolon. The IValidationRule entry point and the WPF ValidationRule entry point share this
 * check and the same resource message.
 */
using System.Windows.Controls;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.ValidationRules
{
    internal class CameraNameValidator : ValidationRule, IValidationRule
    {
        private const string IllegalChar = ";";

        public new string ErrorMessage => Resources.AddCamera_InvalidName;

        public bool Validate(object value)
        {
            return ValidateCameraName(value);
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!ValidateCameraName(value))
            {
                return new ValidationResult(false, Resources.AddCamera_InvalidName);
            }
            return new ValidationResult(true, null);
        }

        private static bool ValidateCameraName(object value)
        {
            // A non-string value, including null, fails instead of being converted. For example,
            // "Lobby;2" fails on the semicolon and "   " fails as blank.
            var s = value as string;
            if (s == null)
            {
                return false;
            }
            return !string.IsNullOrWhiteSpace(s) && !s.Contains(IllegalChar);
        }
    }
}
