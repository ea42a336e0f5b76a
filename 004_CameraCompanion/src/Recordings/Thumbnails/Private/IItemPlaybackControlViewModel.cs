/*
 * Adds a camera name, a video-showing state, a play/pause command and an update that swaps in a
 * new Camera to playback control.
 */
using System.Windows.Input;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Private;

namespace CameraCompanion.Recordings.Thumbnails.Private;

internal interface IItemPlaybackControlViewModel : IPlaybackControlViewModel
{
    string CameraName { get; }

    bool IsShowingVideo { get; }

    ICommand PlayPauseCommand { get; }

    void UpdateCamera(Camera updatedCamera);
}
