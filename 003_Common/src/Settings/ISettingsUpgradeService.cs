namespace Common.Settings
{
    using System.Xml.Linq;

    /// <summary>
    /// Interface for a service that handles upgrade of settings file.
    /// </summary>
    public interface ISettingsUpgradeService
    {
        /// <summary>
        /// Upgrades the settings file using the given upgrade service.
        /// </summary>
        /// <param name="settings">The settings to be upgraded.</param>
        /// <param name="description">The description of the repository to be loaded.</param>
        /// <param name="fromVersion">The version the settings will be upgraded from.</param>
        /// <param name="currentVersion">The version the settings are expected to be upgraded to.</param>
        /// <returns>An upgraded xDocument.</returns>
        XDocument Upgrade(XDocument settings, string description, int fromVersion, int currentVersion);
    }
}
