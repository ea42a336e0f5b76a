namespace Common.SystemServices
{
    /// <summary>
    /// Interface that handles ntp operations.
    /// </summary>
    public interface INtpValidator
    {
        /// <summary>
        /// Checks which Ntp server used and validates it.
        /// </summary>
        /// <param name="ntpServerInUse">Storage configured server.</param>
        /// <returns>Returns true when the currently configured server is valid, false otherwise.</returns>
        bool IsNtpServerValid(string ntpServerInUse);
    }
}
