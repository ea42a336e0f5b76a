/*
 * Passes only a non-null IEnumerable<object> holding at least one element, so null, empty and
 * non-enumerable values fail.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
  internal class NotEmptyValidationRule : IValidationRule
  {
    public string ErrorMessage => Properties.Resources.NotEmptyValidationRule_ErrorMessage;

    public bool Validate(object value)
    {
      var enumerable = value as IEnumerable<object>;
      return enumerable?.Any() == true;
    }
  }
}
