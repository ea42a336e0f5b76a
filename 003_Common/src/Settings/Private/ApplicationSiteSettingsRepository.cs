namespace Common.Settings.Private
{
    /// <summary>
    /// Application site settings repository internal service.
    /// </summary>
    internal class ApplicationSiteSettingsRepository : GroupedSettingsRepository, IApplicationSiteSettingsRepository
    {
        /// <summary>
        /// The settings description.
        /// </summary>
        public const string SettingsDescription = "ApplicationSiteSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSiteSettingsRepository"/> class.
        /// </summary>
        public ApplicationSiteSettingsRepository(IApplicationSiteSettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion, ICurrentSettingsGroupSetting currentSettingsGroupSetting)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion, currentSettingsGroupSetting.Value.Name, currentSettingsGroupSetting.Value.Id)
        {
            this.Description = SettingsDescription;
        }
    }
}
