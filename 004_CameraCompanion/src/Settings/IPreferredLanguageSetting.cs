using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.PreferredLanguage</c>.
    /// </summary>
    internal interface IPreferredLanguageSetting : IReadWriteSetting<string>
    {
    }
}
