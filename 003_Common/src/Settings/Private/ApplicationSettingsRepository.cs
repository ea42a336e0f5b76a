namespace Common.Settings.Private
{
    using Common.Settings.Private;

    /// <summary>
    /// Application settings repository internal service.
    /// </summary>
    internal class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
    {
        /// <summary>
        /// The settings description.
        /// </summary>
        public const string SettingsDescription = "ApplicationSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSettingsRepository"/> class. 
        /// </summary>
        /// <param name="settingsFileHandler">
        /// The settings file handler.
        /// </param>
        /// <param name="settingsSerializer">
        /// The settings serializer.
        /// </param>
        /// <param name="settingsUpgradeService">
        /// The settings Upgrade Service.
        /// </param>
        /// <param name="settingsVersion">
        /// The settings version.
        /// </param>
        public ApplicationSettingsRepository(
                              IApplicationSettingsFileHandler settingsFileHandler, 
                              ISettingsSerializer settingsSerializer,
                              ISettingsUpgradeService settingsUpgradeService,
                              ISettingsVersion settingsVersion)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            // The description is set before any load because the document is loaded lazily on
            // first access. Reset and Upgrade stamp it into the file.
            this.Description = SettingsDescription;
        }
    }
}
