/*
 * Validation rule that accepts a value only when it is a string with at least one non-whitespace
 * character.
 */
using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal class FeedbackValidator : IValidationRule
    {
        public string ErrorMessage => Properties.Resources.FeedbackValidator_ErrorMessage;

        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
