/*
 * Generates a random password with Membership.GeneratePassword, with at least the requested number
 * of non-alphanumeric characters, and copies it character by character into a read-only
 * SecureString.
 */
using System.Security;
using System.Web.Security;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;

namespace Common.Security.Private
{
    [Implements(typeof(ISecurePasswordGenerator))]
    internal class SecurePasswordGenerator : ISecurePasswordGenerator
    {
        public SecureString CreateSecurePassword(int length, int nonAlphanumericCount)
        {
            // GeneratePassword applies its own limits on top of these, such as rejecting a
            // non-alphanumeric count larger than the length.
            Parameter.Requires(length > 0);
            Parameter.Requires(nonAlphanumericCount >= 0);

            var plainTextPassword = Membership.GeneratePassword(length, nonAlphanumericCount);
            var secureStringPassword = new SecureString();

            foreach (var c in plainTextPassword)
            {
                secureStringPassword.AppendChar(c);
            }
            // Read-only, so holders cannot append to or change the password.
            secureStringPassword.MakeReadOnly();
            return secureStringPassword;
        }
    }
}
