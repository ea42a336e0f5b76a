namespace Common.Settings
{
    using System.IO;

    /// <summary>
    /// Interface that handles file operations on a settings file.
    /// </summary>
    public interface ISettingsFileHandler
    {
        /// <summary>
        /// Gets the full path to the settings file.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Creates a text writer instance.
        /// </summary>
        /// <returns>Created text writer.</returns>
        TextWriter CreateTextWriter();

        /// <summary>
        /// Creates a text reader instance.
        /// </summary>
        /// <returns>Created text reader.</returns>
        TextReader CreateTextReader();

        /// <summary>
        /// Determines whether the settings file exists.
        /// </summary>
        /// <returns>True if file exists, false otherwise.</returns>
        bool SettingsFileExists();

        /// <summary>
        /// Creates settings path, if it doesn't exist already.
        /// </summary>
        /// <returns>True if settings path exists/is created, false otherwise.</returns>
        bool CreateSettingsPathIfNotExists();
    }
}
