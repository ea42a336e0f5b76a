/*
 * Validation rule that accepts a value only when its text parses as an int between MinValue and
 * MaxValue inclusive. Any failure returns the same range message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Customize
{
    class RangeValidator : ValidationRule
    {
        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public string ErrorMessage
        {
            get { return Properties.Resources.RangeValidation_ErrorMessage.FormatUI(this.MinValue, this.MaxValue); }
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int intValue;
            // Null input and text that does not parse, such as an empty string or "12a", fail with
            // the same message as an out-of-range number.
            if (value == null || !int.TryParse(value.ToString(), out intValue))
            {
                return new ValidationResult(false, this.ErrorMessage);
            }

            // Both bounds are inclusive. With MinValue 1 and MaxValue 10, the value 10 passes and
            // 11 fails.
            if (intValue < this.MinValue || intValue > this.MaxValue)
            {
                return new ValidationResult(false, this.ErrorMessage);
            }

            return new ValidationResult(true, null);
        }
    }
}
