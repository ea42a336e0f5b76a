using Common.Settings;

namespace CameraCompanion.Media.Video.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.ConnectionConfigurationSetting</c>.
    /// </summary>
    internal interface IConnectionConfigurationSetting : IReadSetting<ConnectionConfiguration>
    {
    }
}
