/*
 * Exposes the playback position as display text.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Private
{
    internal interface IPlaybackPositionViewModel : IViewModelBase
    {
        string PositionText { get; }
    }
}
