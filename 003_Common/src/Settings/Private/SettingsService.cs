namespace Common.Settings.Private
{
    using System;
    using Axis.Core.Contracts;

    /// <summary>
    /// Reads and writes every setting in the repository of its scope: user site settings and
    /// application site settings in the group of the current site, user settings, and all other
    /// settings in the application settings. A setting is stored under its class name.
    /// </summary>
    /// <remarks>
    /// The site repositories are created on first use: they read the current site, which is itself
    /// an application setting that needs this service.
    /// </remarks>
    internal class SettingsService : ISettingsService
    {
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly IUserSettingsRepository userSettingsRepository;
        private readonly Lazy<IUserSiteSettingsRepository> userSiteSettingsRepository;
        private readonly Lazy<IApplicationSiteSettingsRepository> applicationSiteSettingsRepository;

        public SettingsService(
            IApplicationSettingsRepository applicationSettingsRepository,
            IUserSettingsRepository userSettingsRepository,
            Lazy<IUserSiteSettingsRepository> userSiteSettingsRepository,
            Lazy<IApplicationSiteSettingsRepository> applicationSiteSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.userSettingsRepository = userSettingsRepository;
            this.userSiteSettingsRepository = userSiteSettingsRepository;
            this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
        }

        public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue)
        {
            Parameter.RequiresNotNull(setting, nameof(setting));
            return GetRepository(setting).ReadSetting(GetName(setting), defaultValue);
        }

        public void WriteSetting<T>(IReadSetting<T> setting, T value)
        {
            Parameter.RequiresNotNull(setting, nameof(setting));
            GetRepository(setting).WriteSetting(GetName(setting), value);

            // Switching site switches the group that site settings are kept in, also for whoever
            // took the (single) repository directly.
            if (setting is ICurrentSettingsGroupSetting && value is ISettingsGroup group)
            {
                userSiteSettingsRepository.Value.SetSettingsGroup(group.Id, group.Name);
                applicationSiteSettingsRepository.Value.SetSettingsGroup(group.Id, group.Name);
            }
        }

        private static string GetName(ISetting setting) => setting.GetType().Name;

        private ISettingsRepository GetRepository<T>(IReadSetting<T> setting)
        {
            if (setting is IUserSiteSetting<T>)
            {
                return userSiteSettingsRepository.Value;
            }

            if (setting is IApplicationSiteSetting<T>)
            {
                return applicationSiteSettingsRepository.Value;
            }

            if (setting is IUserSetting<T>)
            {
                return userSettingsRepository;
            }

            return applicationSettingsRepository;
        }
    }
}
