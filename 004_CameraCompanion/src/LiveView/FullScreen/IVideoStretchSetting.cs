using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen
{
    /// <summary>
    /// Setting kept by <c>Settings.VideoStretchSetting</c>.
    /// </summary>
    internal interface IVideoStretchSetting : IReadWriteSetting<bool>
    {
    }
}
