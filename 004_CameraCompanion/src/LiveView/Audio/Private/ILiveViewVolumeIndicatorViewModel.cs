using CameraCompanion.Media.Audio.Volume;

namespace CameraCompanion.LiveView.Audio.Private
{
    /// <summary>
    /// The volume indicator of the live view, muted automatically during door station calls.
    /// </summary>
    internal interface ILiveViewVolumeIndicatorViewModel : IVolumeIndicatorControlViewModel
    {
    }
}
