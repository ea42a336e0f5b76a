/*
 * Checks a password for IValidationRule. Blank or non-string input fails with the message given to
 * the constructor, and any character outside printable ASCII fails with the valid-characters
 * resource message.
 */
using System.Linq;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.ValidationRules
{
    internal class PasswordValidationRule : IValidationRule
    {
        /// <summary>
        /// Together with MinAscii this bounds printable ASCII from space to tilde, so tab, DEL and
        /// letters such as é fail.
        /// </summary>
        private const int MaxAscii = 126;
        private const int MinAscii = 0x20;
        private readonly string emptyPasswordMessage;

        public PasswordValidationRule(string emptyPasswordMessage)
        {
            this.emptyPasswordMessage = emptyPasswordMessage;
        }

        /// <summary>
        /// Written only on failure, so after a success it still holds the previous failure's
        /// message.
        /// </summary>
        public string ErrorMessage { get; protected set; }

        public bool Validate(object value)
        {
            return InternalValidate(value);
        }

        /// <summary>
        /// Validate routes through this virtual method, so an override replaces both the blank
        /// check and the character check.
        /// </summary>
        protected virtual bool InternalValidate(object value)
        {
            var inputPassword = value as string;
            if (string.IsNullOrWhiteSpace(inputPassword))
            {
                ErrorMessage = emptyPasswordMessage;
                return false;
            }
            if (IsValidAscii(inputPassword))
            {
                return true;
            }
            ErrorMessage = Resources.PasswordValidCharacters_ErrorMessage;
            return false;
        }

        private static bool IsValidAscii(string input)
        {
            return input.All(c => c >= MinAscii && c <= MaxAscii);
        }
    }
}
