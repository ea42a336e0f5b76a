using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Setting kept by <c>Settings.MediaStreamingConfigurationSetting</c>.
    /// </summary>
    internal interface IMediaStreamingConfigurationSetting : IReadSetting<MediaStreamingConfiguration>
    {
    }
}
