using Common.Settings;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.ShowVideoInThumbnails</c>.
    /// </summary>
    internal interface IShowVideoInThumbnailsSetting : IReadWriteSetting<bool>
    {
    }
}
