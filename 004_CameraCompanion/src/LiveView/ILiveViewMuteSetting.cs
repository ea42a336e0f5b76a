using Common.Settings;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.LiveViewMute</c>.
    /// </summary>
    internal interface ILiveViewMuteSetting : IReadWriteSetting<bool>
    {
    }
}
