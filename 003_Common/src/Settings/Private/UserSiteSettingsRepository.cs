namespace Common.Settings.Private
{
    using Common.Settings.Private;

    /// <summary>
    /// User settings repository internal service.
    /// </summary>
    internal class UserSiteSettingsRepository : GroupedSettingsRepository, IUserSiteSettingsRepository
    {
        /// <summary>
        /// The settings description.
        /// </summary>
        public const string SettingsDescription = "UserSiteSettings";


        /// <summary>
        /// Initializes a new instance of the <see cref="UserSiteSettingsRepository"/> class. 
        /// </summary>
        /// <param name="settingsFileHandler">
        /// The settings file handler.
        /// </param>
        /// <param name="settingsSerializer">
        /// The settings Serializer.
        /// </param>
        /// <param name="settingsUpgradeService">
        /// The settings Upgrade Service.
        /// </param>
        /// <param name="settingsVersion">
        /// The settings version.
        /// </param>
        /// <param name="currentSettingsGroupSetting">
        /// The current Settings Group Setting.
        /// </param>
        public UserSiteSettingsRepository(IUserSiteSettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion, ICurrentSettingsGroupSetting currentSettingsGroupSetting)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion, currentSettingsGroupSetting.Value.Name, currentSettingsGroupSetting.Value.Id)
        {
            // The group name and id are read only once, at construction. A later change to the
            // current-group setting needs SetSettingsGroup.
            this.Description = SettingsDescription;
        }
    }
}
