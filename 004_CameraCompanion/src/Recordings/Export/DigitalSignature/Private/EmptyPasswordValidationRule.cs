/*
 * Validation rule that fails for null, empty or whitespace-only strings, and for any value that is
 * not a string.
 */
namespace CameraCompanion.Recordings.Export.DigitalSignature.Private
{
    using Axis.UI.Mvvm.Validation;

    internal class EmptyPasswordValidationRule : IValidationRule
    {
        public string ErrorMessage => Properties.Resources.EmptyPasswordValidationRule_ErrorMessage;

        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
