using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.IsFullScreenOverlayVisible</c>.
    /// </summary>
    internal interface IFullScreenOverlaySetting : IReadWriteSetting<bool>
    {
    }
}
