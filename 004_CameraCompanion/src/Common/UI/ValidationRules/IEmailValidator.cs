using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.Common.UI.ValidationRules
{
    /// <summary>
    /// Checks that a value is an e-mail address.
    /// </summary>
    internal interface IEmailValidator : IValidationRule
    {
    }
}
