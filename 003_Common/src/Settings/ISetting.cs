namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Interface that defines a setting in software.
    /// </summary>
    [SingleInstance]
    public interface ISetting
    {
        /// <summary>
        /// Writes the setting to the settings storage.
        /// </summary>
        void WriteSetting();

        /// <summary>
        /// Set the SettingsService to be used for manipulating the setting's value, can be overridden.
        /// </summary>
        /// <param name="settingsService">The service to be used.</param>
        void SetSettingsService(ISettingsService settingsService);
    }
}
