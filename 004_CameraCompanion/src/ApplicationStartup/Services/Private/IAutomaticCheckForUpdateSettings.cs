using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.AutomaticCheckForUpdate</c>.
    /// </summary>
    internal interface IAutomaticCheckForUpdateSettings : IReadSetting<AutomaticCheckForUpdateSettings>
    {
    }
}
