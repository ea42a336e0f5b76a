namespace Common.Security
{
    /// <summary>
    /// Interface for a service that handles shared secrets between components.
    /// </summary>
    public interface ISharedSecretService
    {
        /// <summary>
        /// Gets the shared secret.
        /// </summary>
        /// <returns>The secret.</returns>
        SharedSecret GetSecret();
    }
}
