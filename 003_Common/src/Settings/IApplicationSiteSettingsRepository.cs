namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Repository of the application settings of each site.
    /// </summary>
    [SingleInstance]
    public interface IApplicationSiteSettingsRepository : IGroupedSettingsRepository
    {
        /// <summary>
        /// Reads a setting from the group of the given site, whichever group is current.
        /// </summary>
        T ReadSetting<T>(System.Guid groupId, string settingName, T defaultValue);
    }
}
