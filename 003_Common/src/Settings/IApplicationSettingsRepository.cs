namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Repository of the application settings.
    /// </summary>
    [SingleInstance]
    public interface IApplicationSettingsRepository : ISettingsRepository
    {
    }
}
