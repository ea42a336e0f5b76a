/*
 * Validation rule that passes only when a value equals the password returned by a supplied
 * delegate, so a confirmation field can be checked against the password field.
 */
namespace CameraCompanion.Recordings.Export.DigitalSignature.Private
{
    using System;
    using CameraCompanion.Properties;
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm.Validation;

    internal class ConfirmPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> expectedPassword;

        public ConfirmPasswordValidationRule(Func<string> expectedPassword) : 
            this(expectedPassword, Resources.PasswordValidationRule_ConfirmError)
        {
        }

        public ConfirmPasswordValidationRule(Func<string> expectedPassword, string errorMessage)
        {
            Parameter.RequiresNotNull(expectedPassword);
            Parameter.RequiresNotNull(errorMessage);

            this.expectedPassword = expectedPassword;
            this.ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }

        public bool Validate(object value)
        {
            // The delegate is called on every validation, so the check follows later password
            // edits. The match is ordinal, so it is case-sensitive, and a non-string value becomes
            // null, which matches only a null password.
            return string.Equals(value as string, this.expectedPassword(), StringComparison.Ordinal);
        }
    }
}
