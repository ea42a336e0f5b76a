namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Repository of the application settings of each site.
    /// </summary>
    [SingleInstance]
    public interface IApplicationSiteSettingsRepository : IGroupedSettingsRepository
    {
    }
}
