namespace Common.Settings.Private
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using Axis.Core.DependencyInjection;

    using Axis.Core.Logging;

    /// <summary>
    /// Service to perform upgrades of older settings to newer versions.
    /// </summary>
    [SingleInstance]
    internal class SettingsUpgradeService : ISettingsUpgradeService
    {
        /// <summary>
        /// Upgrade the settings to a new version.
        /// </summary>
        /// <param name="settings">
        /// The settings document to upgrade.
        /// </param>
        /// <param name="description">
        /// The settings description.
        /// </param>
        /// <param name="fromVersion">
        /// The from version.
        /// </param>
        /// <param name="currentVersion">
        /// The version to upgrade to.
        /// </param>
        /// <returns>
        /// The upgraded settings document.
        /// </returns>
        public XDocument Upgrade(XDocument settings, string description, int fromVersion, int currentVersion)
        {
            Log.Info("Upgrade from settings version {0}, to settings version {1} started.", fromVersion, currentVersion);

            // Files older than version 2 are not converted. Their settings are dropped and the
            // root is rebuilt with the original version, so WriteVersionNumber below still finds a
            // version attribute.
            if (fromVersion < 2)
            {
                // There is no major upgrade available for data prior to version 2
                settings = CreateNewSettingsDocument(settings, description, fromVersion);
            }

            // The version is stamped in place. For example, from 2 to 4 only the attribute changes
            // and the content stays as it was.
            WriteVersionNumber(settings, currentVersion);

            Log.Info("Upgrade settings finished.");

            return settings;
        }

        /// <summary>
        /// Writes the new version number into the settings document.
        /// </summary>
        /// <param name="settings">
        /// The settings.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        private static void WriteVersionNumber(XDocument settings, int version)
        {
            // Load has already made sure the version exists through ReadSettingsVersion, so this
            // only guards direct callers.
            if (settings.Root.Attribute("version") == null || settings.Root.Attribute("version").Value == null)
            {
                throw new FormatException("Settings file has no version number.");
            }

            // Invariant digits match the format that ReadSettingsVersion parses.
            settings.Root.Attribute("version").Value = version.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Create a new, empty settings document with the given description and the old version number.
        /// </summary>
        /// <param name="settings">
        /// The old settings.
        /// </param>
        /// <param name="description">
        /// The settings description.
        /// </param>
        /// <param name="fromVersion">
        /// The old version.
        /// </param>
        /// <returns>
        /// A <see cref="XDocument"/> with the new settings document.
        /// </returns>
        private static XDocument CreateNewSettingsDocument(XDocument settings, string description, int fromVersion)
        {
            string oldVersion = fromVersion.ToString(CultureInfo.InvariantCulture);
            var versionAttr = new XAttribute("version", oldVersion);
            var descriptionAttr = new XAttribute("description", description);
            // The root name must match RootElementName in SettingsRepository.
            settings = new XDocument(
                new XDeclaration("1.0", "UTF-16", "yes"),
                new XElement("settings", versionAttr, descriptionAttr));
            return settings;
        }
    }
}
