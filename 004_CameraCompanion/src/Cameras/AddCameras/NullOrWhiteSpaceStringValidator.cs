/*
 * Validation rule that fails for null, empty, whitespace-only or non-string values and reports the
 * invalid-name resource message.
 */
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.AddCameras
{
    class NullOrWhiteSpaceStringValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get { return Resources.AddCamera_InvalidName; }
        }

        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
