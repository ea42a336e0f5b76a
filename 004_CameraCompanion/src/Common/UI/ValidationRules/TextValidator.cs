/*
 * Exposes one text check through both IValidationRule and the WPF ValidationRule, passing the
 * configurable IllegalChars to ValidateText on each call. Both properties default to empty
 * strings, so a failed WPF validation carries an empty message unless ErrorMessage is set.
 */
using System.Windows.Controls;
using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.Common.UI.ValidationRules
{
    public partial class TextValidator : ValidationRule, IValidationRule
    {
        public string IllegalChars { get; set; } = string.Empty;

        public string ErrorMessage { get; set; } = string.Empty;

        public bool Validate(object value)
        {
            return ValidateText(value, IllegalChars);
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!ValidateText(value, IllegalChars))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
