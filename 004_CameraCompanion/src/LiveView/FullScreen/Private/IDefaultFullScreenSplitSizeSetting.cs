using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.DefaultFullScreenSplitSizeSetting</c>.
    /// </summary>
    internal interface IDefaultFullScreenSplitSizeSetting : IReadWriteSetting<uint[]>
    {
    }
}
