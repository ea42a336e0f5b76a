using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary> Defines an <see cref="FeedbackCategoryValidator"/> class instance. An instance of which
  /// is used to validate a certain aspect of input data. </summary>
  internal class FeedbackCategoryValidator : IValidationRule
  {
    #region Implementation of IValidationRule

    /// <summary> The value invalid error message. </summary>
    public string ErrorMessage => Resources.FeedbackCategoryValidator_ErrorMessage;

    /// <summary> Gets a value that indicates whether a value is valid. </summary>
    public bool Validate(object value)
    {
      // Any selected item is valid; only having no selection fails.
      return value != null;
    }
    #endregion
  }
}
