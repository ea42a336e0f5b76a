/*
 * WPF validation rule for subnet mask text. Null, non-string and empty values, and any text that
 * IPAddressValidator.IsValidSubnetMask rejects, all produce the same EnterValidSubnetMask failure;
 * anything else is ValidResult.
 */
using System.Globalization;
using System.Windows.Controls;
using Common.NetUtilities;

namespace CameraCompanion.Common.UI.ValidationRules
{
    public class SubnetMaskValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, Properties.Resources.EnterValidSubnetMask);
            }

            var text = value as string;
            // A non-string value becomes null through the as cast, so it also fails here. Unlike
            // IPAddressValidationRule, this rule has no option to allow empty input.
            if (string.IsNullOrEmpty(text))
            {
                // Not valid
                return new ValidationResult(false, Properties.Resources.EnterValidSubnetMask);
            }

            if (!IPAddressValidator.IsValidSubnetMask(text))
            {
                return new ValidationResult(false, Properties.Resources.EnterValidSubnetMask);
            }
            
            return ValidationResult.ValidResult;
        }
    }
}
