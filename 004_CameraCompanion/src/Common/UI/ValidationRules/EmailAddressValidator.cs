/*
 * Validates email addresses for both WPF binding validation and IEmailValidator. The value must be
 * a non-empty string of at most 200 characters that matches EmailAddressRegex case-insensitively.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.ValidationRules
{
    internal class EmailAddressValidator : ValidationRule, IEmailValidator
    {
        internal const string EmailAddressRegex = "^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\\.[a-zA-Z](-?[a-zA-Z0-9])*)+$";
        private const int MaxEmailLength = 200;

        public bool Validate(object value)
        {
            return ValidateEmailAddress(value);
        }

        /// <summary>
        /// Read from resources once, when the instance is created.
        /// </summary>
        public new string ErrorMessage { get; } = Resources.EmailAddressValidationErrorMessage;

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!ValidateEmailAddress(value))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            return new ValidationResult(true, null);
        }

        private static bool ValidateEmailAddress(object value)
        {
            var stringValue = value as string;

            if (string.IsNullOrEmpty(stringValue))
            {
                return false;
            }

            // The length limit is checked before the regex, so oversized input never reaches
            // matching.
            if (stringValue.Length > MaxEmailLength)
            {
                return false;
            }

            return Regex.IsMatch(stringValue, EmailAddressRegex, RegexOptions.IgnoreCase);
        }
    }
}
