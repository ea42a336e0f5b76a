using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// The volume indicator of the recordings view; it follows the playback speed and is only
    /// enabled at normal speed.
    /// </summary>
    internal interface IPlaybackVolumeIndicatorViewModel : IVolumeIndicatorControlViewModel
    {
    }
}
