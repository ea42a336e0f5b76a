/*
 * Rejects empty text and text that Latin1Verifier reports as incompatible. It records in
 * ErrorMessage which of those two reasons applies, and both validation entry points share that
 * logic.
 */
using System.Windows.Controls;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.ValidationRules
{
    public class Latin1EncodingValidator : ValidationRule, IValidationRule
    {
        /// <summary>
        /// Set as a side effect of each check, so it reflects the last value checked and is null
        /// before the first call.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!ValidateText(value))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            return new ValidationResult(true, null);
        }

        public bool Validate(object value)
        {
            return ValidateText(value);
        }

        private bool ValidateText(object value)
        {
            var svalue = value as string;
            if (string.IsNullOrEmpty(svalue))
            {
                ErrorMessage = Resources.OverlayValidationRule_ErrorMessage;
                return false;
            }

            // Set before the Latin-1 check, even when the check passes, so after a success it
            // still holds the unsupported-characters text; read it only after a failure.
            ErrorMessage = Resources.OverlayValidationRule_UnsupportedCharacters;
            return Latin1Verifier.IsLatin1Compatible(svalue);
        }
    }
}
