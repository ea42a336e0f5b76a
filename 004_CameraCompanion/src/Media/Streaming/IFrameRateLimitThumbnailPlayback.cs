using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Setting kept by <c>Settings.FrameRateLimitThumbnailPlayback</c>.
    /// </summary>
    internal interface IFrameRateLimitThumbnailPlayback : IReadSetting<double>
    {
    }
}
