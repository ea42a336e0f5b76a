using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.LiveViewMute</c>.
    /// </summary>
    internal interface ILiveViewMuteSetting : IMuteSetting
    {
    }
}
