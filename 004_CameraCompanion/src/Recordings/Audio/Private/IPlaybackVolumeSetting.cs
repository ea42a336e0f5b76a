using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.Recordings.Audio.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.PlaybackVolume</c>.
    /// </summary>
    internal interface IPlaybackVolumeSetting : IVolumeSetting
    {
    }
}
