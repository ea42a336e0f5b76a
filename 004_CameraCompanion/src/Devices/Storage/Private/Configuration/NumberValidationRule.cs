/*
 * Accepts values whose string form parses as an int within an inclusive range, and reports that
 * range in its error text.
 */
using System.Globalization;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
  internal class NumberValidationRule : IValidationRule
  {
    private readonly int minValue;
    private readonly int maxValue;

    public NumberValidationRule(int minValue, int maxValue)
    {
      this.minValue = minValue;
      this.maxValue = maxValue;
    }

    public string ErrorMessage => string.Format(CultureInfo.CurrentCulture, Resources.NumberValidationRule_ErrorMessage, minValue, maxValue);

    public bool Validate(object value)
    {
      // With min 1 and max 10, "10" passes while "11", "abc" and null fail; parsing uses the
      // current culture.
      return value != null && int.TryParse(value.ToString(), out int result) && result >= minValue && result <= maxValue;
    }
  }
}
