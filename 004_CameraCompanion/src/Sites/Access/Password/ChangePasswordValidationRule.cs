/*
 * Validation rule for a new password. After the base checks pass, it rejects DefaultAxisPassword
 * and, unless allowAdminPassword is set, the adminPassword given at construction, setting the
 * matching ErrorMessage.
 */
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.Access.Password
{
    internal class ChangePasswordValidationRule : PasswordValidationRule
    {
        private readonly bool allowAdminPassword;
        private readonly string adminPassword;

        public ChangePasswordValidationRule(bool allowAdminPassword, string adminPassword) : base(Resources.CreateSite_EmptyPassword)
        {
            this.allowAdminPassword = allowAdminPassword;
            this.adminPassword = adminPassword;
        }

        protected override bool InternalValidate(object value)
        {
            // A base failure returns at once, so the default and admin checks never override the
            // base rule's message.
            if (!base.InternalValidate(value))
            {
                return false;
            }

            var password = value as string;
            if (password == DefaultCredentials.DefaultAxisPassword)
            {
                ErrorMessage = Resources.PasswordSameAsDefault_ErrorMessage;
                return false;
            }

            // Both comparisons use == and are case-sensitive, so a password differing only in
            // letter case is accepted.
            if (!allowAdminPassword && password == adminPassword)
            {
                ErrorMessage = Resources.PasswordSameAsAdmin_ErrorMessage;
                return false;
            }

            return true;
        }
    }
}
