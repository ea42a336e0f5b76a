using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Split
{
    /// <summary>
    /// Setting kept by <c>Settings.FullScreenSplitSetting</c>: the cameras of each full screen split
    /// layout of the site.
    /// </summary>
    internal interface IFullScreenSplitSetting : IReadWriteSetting<SerializableList<SplitConfiguration>>
    {
    }
}
