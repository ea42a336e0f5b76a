namespace Common.Settings
{
    /// <summary>
    /// Interface for a repository relating to settings.
    /// </summary>
    public interface ISettingsRepository
    {
        /// <summary>
        /// Gets the description of the setting.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Reads a setting from storage.
        /// </summary>
        /// <typeparam name="T">The type of the setting.</typeparam>
        /// <param name="settingName">The name of setting requested.</param>
        /// <param name="defaultValue">The default value of the setting in case it is not available.</param>
        /// <returns>The setting if available, otherwise the default value.</returns>
        T ReadSetting<T>(string settingName, T defaultValue);

        /// <summary>
        /// Writes a setting to storage.
        /// </summary>
        /// <typeparam name="T">The type of the setting.</typeparam>
        /// <param name="settingName">The name of setting to write.</param>
        /// <param name="settingsValue">The value of the setting.</param>
        void WriteSetting<T>(string settingName, T settingsValue);

        /// <summary>
        /// Loads the settings to the in-memory repository.
        /// </summary>
        void Load();

        /// <summary>
        /// Saves the in-memory repository to storage.
        /// </summary>
        void Save();

        /// <summary>
        /// Resets the settings repository to default values.
        /// </summary>
        void Reset();
    }
}
