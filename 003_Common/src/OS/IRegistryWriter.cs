namespace Common.OS
{
    /// <summary>
    /// Interface for a service that provides write access to the system registry.
    /// </summary>
    public interface IRegistryWriter
    {
        /// <summary>
        /// Writes the value to HKEY_CURRENT_USER for the requested registry key and subkey.
        /// </summary>
        /// <param name="keyName">The top level key name.</param>
        /// <param name="subkeyName">The subkey name.</param>
        /// <param name="value">The value.</param>
        void WriteToCurrentUser(string keyName, string subkeyName, object value);
    }
}
