/*
 * Validates overlay text: a null, non-string or blank value fails with one message, and otherwise
 * the Latin-1 range check decides.
 */
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal class OverlayValidationRule : IValidationRule
    {
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var inputToValidate = value as string;
            if (string.IsNullOrWhiteSpace(inputToValidate))
            {
                ErrorMessage = Resources.OverlayValidationRule_ErrorMessage;
                return false;
            }
            // The message is set before the check and stays set even when the check passes, so it
            // only means something after a false result.
            ErrorMessage = Resources.OverlayValidationRule_UnsupportedCharacters;
            return Latin1Verifier.IsLatin1Compatible(inputToValidate);
        }
    }
}
