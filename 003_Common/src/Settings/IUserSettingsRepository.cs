namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Repository of the user settings.
    /// </summary>
    [SingleInstance]
    public interface IUserSettingsRepository : ISettingsRepository
    {
    }
}
