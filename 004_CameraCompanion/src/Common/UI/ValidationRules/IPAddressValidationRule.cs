using System.Globalization;
using System.Windows.Controls;
using Common.NetUtilities;

namespace CameraCompanion.Common.UI.ValidationRules
{
    /// <summary>
    /// ValidationRule which supports IPv4, IPv6 and empty string.
    /// </summary>
    public class IPAddressValidationRule : ValidationRule
    {
        /// <summary>
        /// Allows the string.Empty value for IPv4 or IPv6 addresses
        /// </summary>
        public bool IsEmptyAllowed { get; set; }

        /// <summary>
        /// Runs the business rule validation
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value is always invalid, whatever IsEmptyAllowed says.
            if (value == null)
            {
                // Not valid
                return new ValidationResult(false, Properties.Resources.EnterValidIPAddress);
            }

            // A value that is not a string becomes null here and is treated like empty text, so
            // IsEmptyAllowed decides the result.
            var textToValidate = value as string;
            if (string.IsNullOrEmpty(textToValidate))
            {
                if (IsEmptyAllowed)
                {
                    // Empty is OK
                    return ValidationResult.ValidResult;
                }
                
                // Not valid
                return new ValidationResult(false, Properties.Resources.EnterValidIPAddress);
            }

            if (!IPAddressValidator.IsValidIPAddress(textToValidate))
            {
                // Not valid
                return new ValidationResult(false, Properties.Resources.EnterValidIPAddress);
            }

            // Validation OK
            return ValidationResult.ValidResult;
        }
    }
}
