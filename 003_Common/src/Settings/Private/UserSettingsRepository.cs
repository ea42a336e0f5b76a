namespace Common.Settings.Private
{
    using Common.Settings.Private;

    /// <summary>
    /// The user settings repository.
    /// </summary>
    internal class UserSettingsRepository : SettingsRepository, IUserSettingsRepository
    {
        /// <summary>
        /// The settings description.
        /// </summary>
        public const string SettingsDescription = "UserSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsRepository"/> class. 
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
        public UserSettingsRepository(IUserSettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            // The description is stored on the root element and passed to the upgrade service. It
            // is set after the base constructor, which does not load the file.
            this.Description = SettingsDescription;
        }
    }
}
