namespace Common.OS
{
    /// <summary>
    /// Interface for a service that provides access to the system registry.
    /// </summary>
    public interface IRegistryReader
    {
        /// <summary>
        /// Gets the value held in local machine for the requested registry key and subkey.
        /// </summary>
        /// <param name="keyName">The top level key name.</param>
        /// <param name="subkeyName">The subkey name.</param>
        /// <returns>The value if found or null otherwise.</returns>
        object ReadLocalMachine(string keyName, string subkeyName);

        /// <summary>
        /// Gets the value held in current user keys for the requested registry key and subkey.
        /// </summary>
        /// <param name="keyName">The top level key name.</param>
        /// <param name="subkeyName">The subkey name.</param>
        /// <returns>The value if found or null otherwise.</returns>
        object ReadCurrentUser(string keyName, string subkeyName);
    }
}
