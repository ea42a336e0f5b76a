/*
 * Checks overlay text, both as a WPF binding rule and through IValidationRule, with one shared
 * check behind both. The text must be non-blank, at most 80 characters long and Latin-1
 * compatible, tested in that order. Every call assigns ErrorMessage.
 */
using System.Globalization;
using System.Windows.Controls;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlayValidationRule : ValidationRule, IValidationRule
    {
        private const int MaxAllowedOverLayTextLength = 80;

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            return ValidateOverlayText(value);
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return !ValidateOverlayText(value)
                ? new ValidationResult(false, ErrorMessage)
                : new ValidationResult(true, null);
        }

        private bool ValidateOverlayText(object value)
        {
            // A value that is not a string becomes null and so fails the blank check.
            var text = value as string;

            if (string.IsNullOrWhiteSpace(text))
            {
                ErrorMessage = Resources.OverlayValidationRule_ErrorMessage;
                return false;
            }

            // For example, a text of 80 characters passes this step and one of 81 characters fails
            // with the too-long message.
            if (text.Length > MaxAllowedOverLayTextLength)
            {
                ErrorMessage = Resources.OverlayValidationRule_ToLongTextErrorMessage;
                return false;
            }

            // The message is set before the test so it is ready if the text fails. On success it
            // still holds this message, while the WPF overload returns null error content in that
            // case.
            ErrorMessage = Resources.OverlayValidationRule_UnsupportedCharacters;
            return Latin1Verifier.IsLatin1Compatible(text);
        }
    }
}
