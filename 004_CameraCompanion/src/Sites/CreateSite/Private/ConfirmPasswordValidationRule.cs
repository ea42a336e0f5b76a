/*
 * Validation rule that passes only when the value equals, ordinally and case-sensitively, the
 * password returned by the supplied provider.
 */
using System;
using Axis.Core.Contracts;
using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.Sites.CreateSite.Private
{
    internal class ConfirmPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> expectedPasswordProvider;

        public ConfirmPasswordValidationRule(Func<string> expectedPasswordProvider)
        {
            Parameter.RequiresNotNull(expectedPasswordProvider);
            this.expectedPasswordProvider = expectedPasswordProvider;
        }

        public string ErrorMessage => Properties.Resources.CreateSite_InvalidPassword;

        /// <summary>
        /// The provider is called on every check, so the comparison follows the current password;
        /// two nulls count as equal.
        /// </summary>
        public bool Validate(object value) => string.Equals((string)value, this.expectedPasswordProvider(), StringComparison.Ordinal);
    }
}
