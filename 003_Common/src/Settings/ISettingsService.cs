namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Interface for a service that manipulates configurable settings in software.
    /// </summary>
    [SingleInstance]
    public interface ISettingsService
    {
        /// <summary>
        /// Reads the value of a requested setting.
        /// </summary>
        /// <typeparam name="T">Type of setting.</typeparam>
        /// <param name="setting">Setting to read value of.</param>
        /// <param name="defaultValue">Default value of setting. This value will be set in case requested setting doesn't exist.</param>
        /// <returns>The setting requested, or default if setting value is not found.</returns>
        T ReadSetting<T>(IReadSetting<T> setting, T defaultValue);

        /// <summary>
        /// Writes the given value against the requested setting.
        /// </summary>
        /// <typeparam name="T">Type of setting.</typeparam>
        /// <param name="setting">Setting to write value against.</param>
        /// <param name="value">The value to write against the setting.</param>
        void WriteSetting<T>(IReadSetting<T> setting, T value);
    }
}
