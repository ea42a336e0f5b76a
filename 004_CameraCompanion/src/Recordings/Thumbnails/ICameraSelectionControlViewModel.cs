/*
 * Describes camera selection for recordings: per-camera playback view models, the selected one,
 * its name and a video-in-thumbnails toggle.
 */
using System.Collections.ObjectModel;
using CameraCompanion.Recordings.Thumbnails.Private;

namespace CameraCompanion.Recordings.Thumbnails;

internal interface ICameraSelectionControlViewModel
{
    bool ShowVideoInThumbnails { get; set; }

    string SelectedCameraName { get; }

    ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; }

    IItemPlaybackControlViewModel SelectedCamera { get; set; }
}
