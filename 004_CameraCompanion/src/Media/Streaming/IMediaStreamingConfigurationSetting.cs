using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Timeouts and buffer sizes of the streaming client (Settings/MediaStreamingConfigurationSetting).
    /// </summary>
    public interface IMediaStreamingConfigurationSetting : IReadSetting<MediaStreamingConfiguration>
    {
    }
}
