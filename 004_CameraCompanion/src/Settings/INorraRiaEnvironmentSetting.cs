using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.NorraRiaEnvironmentSetting</c>.
    /// </summary>
    internal interface INorraRiaEnvironmentSetting : IReadSetting<string>
    {
    }
}
