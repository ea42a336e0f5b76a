using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.Recordings.Audio.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.PlaybackMute</c>.
    /// </summary>
    internal interface IPlaybackMuteSetting : IMuteSetting
    {
    }
}
