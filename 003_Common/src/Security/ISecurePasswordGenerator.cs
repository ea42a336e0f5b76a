namespace Common.Security
{
    using System.Security;

    /// <summary>
    /// Interface for service that generates secure passwords.
    /// </summary>
    public interface ISecurePasswordGenerator
    {
        /// <summary>
        /// Generates a secure password.
        /// </summary>
        /// <param name="length">The minimum length of the target password. Must be greater than 0.</param>
        /// <param name="nonAlphanumericCount">The minimum amount of non-letter or number characters. Must be less than or equal to length.</param>
        /// <returns>A secure password that conforms to the target password properties.</returns>
        SecureString CreateSecurePassword(int length, int nonAlphanumericCount);
    }
}
