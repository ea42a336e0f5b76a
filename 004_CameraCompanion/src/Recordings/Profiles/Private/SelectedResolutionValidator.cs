/*
 * Validation rule that accepts a value only when it is a ResolutionViewModel holding a known
 * resolution, and otherwise reports the empty-resolution message.
 */
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// Validator for selected resolution value.
    /// </summary>
    internal class SelectedResolutionValidator : IValidationRule
    {
        /// <inheritdoc cref="IValidationRule.ErrorMessage"/>
        public string ErrorMessage => Properties.Resources.ContinuousProfileDialog_EmptyResolution;

        /// <inheritdoc cref="IValidationRule.Validate"/>
        public bool Validate(object value)
        {
            var result = value as ResolutionViewModel;
            // A null value or any other type makes the cast yield null, so the rule fails.
            return (result is object) && result.Resolution != Resolution.UnknownResolution;
        }
    }
}
