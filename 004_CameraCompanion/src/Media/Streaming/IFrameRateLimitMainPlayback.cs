using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Setting kept by <c>Settings.FrameRateLimitMainPlayback</c>.
    /// </summary>
    internal interface IFrameRateLimitMainPlayback : IReadSetting<double>
    {
    }
}
