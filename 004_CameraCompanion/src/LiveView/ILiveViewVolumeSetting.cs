using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.LiveViewVolume</c>.
    /// </summary>
    internal interface ILiveViewVolumeSetting : IVolumeSetting
    {
    }
}
