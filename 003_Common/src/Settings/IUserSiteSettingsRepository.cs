namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Repository of the user settings of each site.
    /// </summary>
    [SingleInstance]
    public interface IUserSiteSettingsRepository : IGroupedSettingsRepository
    {
    }
}
